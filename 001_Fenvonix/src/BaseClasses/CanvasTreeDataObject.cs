/*
 * Holds one node of a tree that is also laid out on a canvas: the values id, name, lv, parent_code
 * and self_code, the position values iCLeft, iCRight, iCTop and iCBottom, an iGWidth by iGHeight
 * size, an image url and a collection of child nodes. DragOnCanvasBehavior writes iCLeft and iCTop
 * while a node is dragged and shifts every descendant by the same step.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Fenvonix.BaseClasses
{
    public class CanvasTreeDataObject
    {
        public int _id { get; set; }
        public string _name { get; set; }
        public int _lv { get; set; }
        public int _parent_code { get; set; }
        public string _self_code { get; set; }
        public string _imgurl { get; set; }
        public double _iCLeft { get; set; }
        public double _iCRight { get; set; }
        public double _iCTop { get; set; }
        public double _iCBottom { get; set; }
        public double _iGWidth { get; set; }
        public double _iGHeight { get; set; }
        public ObservableCollection<CanvasTreeDataObject> _children { get; set; }
        /// <summary>
        /// Layout arguments that are left out default to left and top 10, right and bottom 0, and a
        /// 50 by 50 size. The children collection starts empty.
        /// </summary>
        public CanvasTreeDataObject(int id, string name, int lv, int parent_code, string self_code, double iCLeft = 10, double iCRight = 0,
                double iCTop = 10, double iCBottom = 0, double iGWidth = 50, double iGHeight = 50, string imgurl = "")
        {
            _id = id;
            _name = name;
            _lv = lv;
            _parent_code = parent_code;
            _self_code = self_code;
            _iCLeft = iCLeft;
            _iCRight = iCRight;
            _iCTop = iCTop;
            _iCBottom = iCBottom;
            _iGWidth = iGWidth;
            _iGHeight = iGHeight;
            _imgurl = imgurl;
            _children = new ObservableCollection<CanvasTreeDataObject>();
        }
        /// <summary>
        /// These five are read-only under the lowercase names but stay writable through the public
        /// underscore-prefixed properties.
        /// </summary>
        public int Id => _id;
        public string name => _name;
        public int lv => _lv;
        public int parent_code => _parent_code;
        public string self_code => _self_code;
        public double iCLeft { get => _iCLeft; set => _iCLeft = value; }
        public double iCRight { get => _iCRight; set => _iCRight = value; }
        public double iCTop { get => _iCTop; set => _iCTop = value; }
        public double iCBottom { get => _iCBottom; set => _iCBottom = value; }
        public double iGWidth { get => _iGWidth; set => _iGWidth = value; }
        public double iGHeight { get => _iGHeight; set => _iGHeight = value; }
        public string imgurl { get => _imgurl; set => _imgurl = value; }
        public ObservableCollection<CanvasTreeDataObject> Children { get => _children; set => _children = value; }
    }
}
