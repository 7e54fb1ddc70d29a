/*
 * Plain data holders with no behavior: one record of string properties plus a worklist array, and
 * a WorkItem type holding two strings. Every property starts as null until assigned.
 */
namespace Fenvonix.BaseClasses
{
    internal class VhcleImprmnHistData
    {
        public string entnum { get; set; }
        public string innerimprmnno { get; set; }
        public string vhrno { get; set; }
        public string wrhousngde { get; set; }
        public string imprmncomptde { get; set; }
        public string dlivyde { get; set; }
        public string biztelno { get; set; }
        public string imprmnrspnbernm { get; set; }
        public string trvldstnc { get; set; }
        public string aditimprmnagreat { get; set; }
        public string updcode { get; set; }
        public string updreason { get; set; }
        public string emplyrname { get; set; }
        public string progrmname { get; set; }
        public string ipaddress { get; set; }
        public string macaddress { get; set; }

        /// <summary>
        /// No array is created by default, so worklist stays null unless a caller sets it.
        /// </summary>
        public WorkItem[] worklist { get; set; }

        public string acdntat { get; set; }

    }

    internal class WorkItem
    {
        public string cmpntsecode { get; set; }
        public string workid { get; set; }

    }
}
