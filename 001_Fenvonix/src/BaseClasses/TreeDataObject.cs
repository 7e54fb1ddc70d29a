/*
 * Holds one node of a tree, with an id, a name, a level, parent and own codes, an image path, a
 * check state and a list of child nodes. Only the check flag can change after construction. The
 * child list starts empty and can be filled through Children; being observable, it raises change
 * notifications when nodes are added or removed.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Fenvonix.BaseClasses
{
    public class TreeDataObject
    {
        #region ניחויםס
        private int _id;
        /// <summary>
        /// _name and _checkyn are private auto-properties rather than plain fields, but inside this
        /// class they behave the same.
        /// </summary>
        private string _name { get; set; }
        private int _lv;
        private int _parent_code;
        private string _self_code;
        private bool _checkyn { get; set; }        
        private Visibility _checkview;
        private string _imgurl;
        private ObservableCollection<TreeDataObject> _children;
        #endregion
        #region constractor
        /// <summary>
        /// checkview defaults to Collapsed, checkyn to false and imgurl to an empty string, so
        /// callers can leave them out.
        /// </summary>
        public TreeDataObject(int id, string name, int lv, int parent_code, string self_code, Visibility checkview = Visibility.Collapsed, bool checkyn = false, string imgurl = "")
        {
            _id = id;
            _name = name;
            _lv = lv;
            _parent_code = parent_code;
            _self_code = self_code;
            _checkview = checkview;
            _checkyn = checkyn;
            _imgurl = imgurl;

            // Created here so Children is never null, even for a leaf node.
            _children = new ObservableCollection<TreeDataObject>();
        }
        #endregion
        #region propaty
        public int Id
        {
            get { return _id; }            
        }
        public string name
        {
            get { return _name; }
        }
        public int lv
        {
            get { return _lv; }
        }
        public int parent_code
        {
            get { return _parent_code; }
        }
        public string self_code
        {
            get { return _self_code; }
        }
        /// <summary>
        /// This is the only settable property, so a check state can be toggled. Setting it raises
        /// no change notification, because the class does not implement INotifyPropertyChanged.
        /// </summary>
        public bool checkyn
        {
            get { return _checkyn; } 
            set { _checkyn = value; }
        }
        public Visibility checkview
        {
            get { return _checkview; }
        }
        public string imgurl
        {
            get { return _imgurl; }
        }

        /// <summary>
        /// The property has only a getter, so the collection itself cannot be replaced, but nodes
        /// can still be added to or removed from it.
        /// </summary>
        public ObservableCollection<TreeDataObject> Children
        {
            get { return _children; }
        }

        #endregion

    }
}
