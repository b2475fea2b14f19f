/*
 * Diagram keeps a diagram's name and its links to the owning DiagramGroup and TelremexData
 * document. Every property edit raises the standard PropertyChanging and PropertyChanged events
 * and then forwards the same notice to the group's OnDataChanging and OnDataChanged, so listeners
 * at group level hear about edits made anywhere in a diagram. ClassDiagram owns a ClassShapeList.
 * ShapeList sets each shape's ParentDiagram as it is added and clears it as it is removed, then
 * reports an "Items" change through the diagram. Assigning a new list through Shapes detaches the
 * old list, attaches the new one and re-links the shapes it already holds.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// 图表基类：DiagramGroup 中的一张图。
    /// </summary>
    public abstract class Diagram : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null when the diagram was built without a group; the Notify methods then stop at the
        /// diagram's own events.
        /// </summary>
        protected DiagramGroup _diagramGroup;
        private TelremexData _rootDatabase;
        private string _name = string.Empty;

        /// <summary>
        /// ClassDiagram's public parameterless constructor reaches this one, which is the form
        /// XmlSerializer needs.
        /// </summary>
        protected Diagram() : this(null) { }

        protected Diagram(DiagramGroup dg)
        {
            _diagramGroup = dg;
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set
            {
                // Setting the same text again raises no event at all.
                if (_name != value)
                {
                    // Raised before the field is written, so handlers still read the old name.
                    NotifyPropertyChanging("Name");
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// The group holding this diagram; set by DiagramList.
        /// </summary>
        internal virtual DiagramGroup DiagramGroup
        {
            get { return _diagramGroup; }
            set { _diagramGroup = value; }
        }

        /// <summary>
        /// The document this diagram draws.
        /// </summary>
        internal virtual TelremexData RootDatabase
        {
            get { return _rootDatabase; }
            set { _rootDatabase = value; }
        }

        /// <summary>
        /// Does nothing when there is no group; ShapeList uses this and NotifyDataChanged to report
        /// list changes through the diagram.
        /// </summary>
        internal void NotifyDataChanging(object source, string propName)
        {
            if (_diagramGroup != null)
            {
                _diagramGroup.OnDataChanging(source, propName);
            }
        }

        internal void NotifyDataChanged(object source, string propName)
        {
            if (_diagramGroup != null)
            {
                _diagramGroup.OnDataChanged(source, propName);
            }
        }

        /// <summary>
        /// The diagram's own event fires first, then the group's notice, with this diagram as the
        /// source.
        /// </summary>
        protected void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            NotifyDataChanging(this, propName);
        }

        protected void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            NotifyDataChanged(this, propName);
        }
    }

    /// <summary>
    /// 类图：映射对象的类形状。
    /// </summary>
    public sealed class ClassDiagram : Diagram
    {
        private ClassShapeList _shapes;

        public ClassDiagram() : this(null) { }

        public ClassDiagram(DiagramGroup dg) : base(dg)
        {
            // The list is created with this diagram as its owner, so shapes added before any
            // assignment to Shapes still get their ParentDiagram set.
            _shapes = new ClassShapeList(this);
        }

        [XmlElement("ClassShape", typeof(ClassShape))]
        public ClassShapeList Shapes
        {
            get { return _shapes; }
            set
            {
                // Assigning the list that is already held does nothing.
                if (_shapes != value)
                {
                    NotifyPropertyChanging("Shapes");
                    if (_shapes != null)
                    {
                        // The old list stops pointing at this diagram, so later Adds to it no
                        // longer link shapes here. Shapes already in it keep their ParentDiagram.
                        _shapes.Diagram = null;
                    }
                    _shapes = value;
                    if (_shapes != null)
                    {
                        _shapes.Diagram = this;
                        // Shapes that were put in the list before it was attached are linked now,
                        // because Add only links against the Diagram the list held at that time.
                        _shapes.Sync();
                    }
                    NotifyPropertyChanged("Shapes");
                }
            }
        }
    }

    /// <summary>
    /// Shapes of one diagram; adding links the shape to the diagram.
    /// </summary>
    public abstract class ShapeList<T> : NotifyCollection<T>, System.Collections.Generic.IList<T> where T : ShapeBase
    {
        /// <summary>
        /// May be null; Add then sets the shape's ParentDiagram to null and skips the notice.
        /// </summary>
        internal Diagram Diagram;

        protected ShapeList() { }

        protected ShapeList(Diagram diagram)
        {
            Diagram = diagram;
        }

        /// <summary>
        /// A null item is dropped without an error. Only a DataChanged notice is sent, with the
        /// list as the source; no DataChanging notice comes first.
        /// </summary>
        public new void Add(T item)
        {
            if (item != null)
            {
                // ParentDiagram is set before the item enters the list.
                item.ParentDiagram = Diagram;
                base.Add(item);
                if (Diagram != null)
                {
                    Diagram.NotifyDataChanged(this, "Items");
                }
            }
        }

        public new bool Remove(T item)
        {
            // The shape is unlinked only when it was actually in the list. Otherwise nothing
            // changes and false is returned.
            if (base.Remove(item))
            {
                item.ParentDiagram = null;
                if (Diagram != null)
                {
                    Diagram.NotifyDataChanged(this, "Items");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Links every shape to the diagram, e.g. after the list was read from XML.
        /// </summary>
        internal void Sync()
        {
            // Uses the current Diagram, so a list with a null Diagram clears every shape's link.
            foreach (T item in this)
            {
                item.ParentDiagram = Diagram;
            }
        }
    }

    public class DataEntityShapeList : ShapeList<DataEntityShape>
    {
        public DataEntityShapeList() { }

        public DataEntityShapeList(Diagram diagram) : base(diagram) { }
    }

    public class ClassShapeList : ShapeList<ClassShape>
    {
        public ClassShapeList() { }

        public ClassShapeList(Diagram diagram) : base(diagram) { }
    }
}
