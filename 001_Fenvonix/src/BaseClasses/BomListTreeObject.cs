/*
 * Holds one node of a hierarchical list: a sequence number, an id, a name, a level, the parent's
 * id, a quantity, several text fields and an observable collection of child nodes. Each value is
 * reachable under two names, the underscore-prefixed auto-property and a lowercase wrapper that
 * reads and writes it, so bindings may use either.
 */
using System.Collections.ObjectModel;

namespace Fenvonix.BaseClasses
{
    public class BomListTreeObject
    {
        public int _seq { get; set; }        //순번
        public int _id { get; set; }        //팩토리제품ID
        public string _name { get; set; }    //팩토리명
        public int _lv { get; set; }        //팩토리Lv
        public int _parent_code { get; set; }//상위팩토리ID
        public double _qty { get; set; }    //팩토리수량
        public string _imgurl { get; set; }
        public string _prod_type { get; set; }
        public string _code1_real { get; set; }
        public string _pname_real { get; set; }

        /// <summary>
        /// Created empty in the constructor. Adding or removing children notifies bound tree views,
        /// but changes to the scalar properties raise no notification.
        /// </summary>
        public ObservableCollection<BomListTreeObject> _children;
        /// <summary>
        /// imgurl comes last and is optional, defaulting to an empty string, so the argument order
        /// differs from the property order.
        /// </summary>
        public BomListTreeObject(int seq, int id, string name, int lv, int parent_code, double qty, string prod_type,string code1_real, string pname_real, string imgurl = "")
        {
            _seq = seq;
            _id = id;
            _name = name;
            _lv = lv;
            _parent_code = parent_code;
            _qty = qty;
            _imgurl = imgurl;
            _prod_type = prod_type;
            _code1_real = code1_real;
            _pname_real = pname_real;
            _children = new ObservableCollection<BomListTreeObject>();
        }
        public int seq { get => _seq; set => _seq = value; }
        public int id { get => _id; set => _id = value; }
        public string name { get => _name; set => _name = value; }
        public int lv { get => _lv; set => _lv = value; }
        public int parent_code { get => _parent_code; set => _parent_code = value; }
        public double qty { get => _qty; set => _qty = value; }
        public string imgurl { get => _imgurl; set => _imgurl = value; }
        public string prod_type { get => _prod_type; set => _prod_type = value; }
        public string code1_real { get => _code1_real; set => _code1_real = value; }
        public string pname_real { get => _pname_real; set => _pname_real = value; }

        public ObservableCollection<BomListTreeObject> Children { get => _children; set => _children = value; }
    }
}
