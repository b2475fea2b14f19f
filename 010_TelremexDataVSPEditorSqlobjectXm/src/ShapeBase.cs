/*
 * Abstract base for diagram shapes that holds an origin point, a width and an expanded flag, each
 * written as an XML attribute by XmlSerializer. Every property setter compares the new value with
 * the stored one. Only when they differ does it call NotifyPropertyChanging, assign the field,
 * then call NotifyPropertyChanged. Each of those notifiers raises the matching event on the shape
 * and then passes the same source and name on to ParentDiagram. The internal ParentDiagram field
 * is not serialized, so a deserialized shape forwards nothing until that field is assigned.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// 图形对象基类。
    /// </summary>
    public abstract class ShapeBase : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region 事件

        /// <summary>
        /// 属性更新前引发。
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// 属性发生更新后引发。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region 字段

        /// <summary>
        /// 所属的图表。
        /// </summary>
        internal Diagram ParentDiagram;

        #endregion
        #region 属性

        /// <summary>
        /// 起点 X 坐标。
        /// </summary>
        /// <value>坐标值。</value>
        [XmlAttribute()]
        public int PointX
        {
            get { return _pointX; }
            set
            {
                // An equal value returns with no notification at all, so setting PointX from 5 to
                // 5 raises neither event and never reaches the diagram.
                if (_pointX != value)
                {
                    // The changing notification runs before the assignment, so its handlers still
                    // read the old coordinate through the getter; the changed notification runs
                    // only after the field holds the new value.
                    NotifyPropertyChanging("PointX");
                    _pointX = value;
                    NotifyPropertyChanged("PointX");
                }
            }
        }
        private int _pointX;

        /// <summary>
        /// 起点 Y 坐标。
        /// </summary>
        /// <value>坐标值。</value>
        [XmlAttribute()]
        public int PointY
        {
            get { return _pointY; }
            set
            {
                if (_pointY != value)
                {
                    NotifyPropertyChanging("PointY");
                    _pointY = value;
                    NotifyPropertyChanged("PointY");
                }
            }
        }
        private int _pointY;

        /// <summary>
        /// 宽度。
        /// </summary>
        [XmlAttribute()]
        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    NotifyPropertyChanging("Width");
                    _width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }
        private int _width;

        /// <summary>
        /// 是否处于展开状态。
        /// </summary>
        [XmlAttribute()]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    NotifyPropertyChanging("IsExpanded");
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
        private bool _isExpanded;

        #endregion
        #region 方法

        /// <summary>
        /// 通知属性更新之前有关数据源将发生更新。
        /// </summary>
        /// <param name="source">发生更新的对象。</param>
        /// <param name="propName">属性名。</param>
        protected internal virtual void NotifyDataChanging(object source, string propName)
        {
            // A shape with no diagram drops the forwarded notification silently, though the
            // shape's own PropertyChanging event has already been raised by the caller.
            if (this.ParentDiagram != null)
            {
                this.ParentDiagram.NotifyDataChanging(source, propName);
            }
        }

        /// <summary>
        /// 通知属性更新之后有关数据源已发生更新。
        /// </summary>
        /// <param name="source">发生更新的对象。</param>
        /// <param name="propName">属性名。</param>
        protected internal virtual void NotifyDataChanged(object source, string propName)
        {
            if (this.ParentDiagram != null)
            {
                this.ParentDiagram.NotifyDataChanged(source, propName);
            }
        }

        /// <summary>
        /// 通知所有已注册的事件处理程序属性值将更新。
        /// </summary>
        /// <param name="propName">属性名。</param>
        protected virtual void NotifyPropertyChanging(string propName)
        {
            // The event field is null when nothing has subscribed, and invoking it then would
            // throw a NullReferenceException.
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            // Forwarding to the diagram runs after the local handlers and whether or not any are
            // subscribed, and it passes this shape as the source.
            NotifyDataChanging(this, propName);
        }

        /// <summary>
        /// 通知所有已注册的事件处理程序属性值已更新。
        /// </summary>
        /// <param name="propName">属性名。</param>
        protected virtual void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            // Mirrors the changing path: local PropertyChanged handlers run first, then the
            // diagram is told with the same property name.
            NotifyDataChanged(this, propName);
        }

        #endregion
    }
}
