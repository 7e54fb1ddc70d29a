/*
 * Holds six string properties with public getters and setters; each starts as null.
 */
namespace Fenvonix.BaseClasses
{
    internal class SearchVhrnoData
    {
        public string vhrno { get; set; }
        public string entnum { get; set; }
        public string emplyrname { get; set; }
        public string progrmname { get; set; }
        public string ipaddress { get; set; }
        public string macaddress { get; set; }

    }

}
