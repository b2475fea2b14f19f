/*
 * Hosts a set of entity descriptors on a WinForms surface, keeps an index of the relations between
 * them, paints them in list order and routes mouse input to them. Entities are added through the
 * nested list, which gives each descriptor this control as its owner and registers its relations
 * into the index, keyed by destination entity name. Register binds each relation to the entities
 * that carry that name, and the collection-change handler rebinds or unbinds relations as entities
 * come and go. Drags are drawn through one shared offscreen bitmap: a "before" call captures the
 * control and erases the moving element, an "after" call paints onto that bitmap, and drawToWindow
 * copies it to the screen and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Telremex.Collections;
using Telremex.Collections.Generic;

namespace Telremex.Data.VSPEditor.Controls
{
	/// <summary>
	/// 实体图表控件
	/// </summary>
	public class EntityDiagram : UserControlBase, IControlPainter
	{
		/// <summary>
		/// 类型实体集合
		/// </summary>
		public class EntityDescriptorList : NotifyCollection<EntityDescriptor>
		{
			/// <summary>
			/// Defines the owner control instance of the Class Descriptor instances.
			/// </summary>
			internal EntityDiagram m_Owner;

			/// <summary>
			/// Initializes a new instance of the class descriptor collection class.
			/// </summary>
			public EntityDescriptorList() : base() { }

			/// <summary>
			/// Initializes a new instance of the class descriptor collection class.
			/// </summary>
			/// <param name="owner">The owner control instance of the collection.</param>
			public EntityDescriptorList(EntityDiagram owner)
				: base()
			{
				// Only this constructor sets the owner; the parameterless one leaves m_Owner null,
				// and that value is what Add, AddRange and Insert pass to each descriptor.
				m_Owner = owner;
			}

			/// <summary>
			/// Overridden. Adds an item to the collection.
			/// </summary>
			/// <param name="item">The Class Descriptor object to add.</param>
			new public void Add(EntityDescriptor item)
			{
				// Null items are ignored, so the collection never holds a null through this
				// method.
				if (item != null)
				{
					// The owner is set before the item enters the list, so the descriptor is
					// already attached when the base add runs.
					item.EntityDiagram = m_Owner;
					base.Add(item);

					// Relations are registered only after the add, because Register looks up
					// destination entities by name in this same list.
					RegisterRelations(item);
				}
			}

			/// <summary>
			/// Overridden. Adds the elements of a collection to the end of the collection.
			/// </summary>
			/// <param name="collection">The collection whose elements should be added to the end of 
			/// the collection. The collection cannot be a null reference, but it can contain 
			/// elements that are a null reference, if type T is a reference type.</param>
			new public void AddRange(IEnumerable<EntityDescriptor> collection)
			{
				// A null collection is ignored, but the items inside it are not checked one by one
				// as they are in Add.
				if (collection != null)
				{
					foreach (EntityDescriptor item in collection)
					{
						item.EntityDiagram = m_Owner;
						base.Add(item);

						RegisterRelations(item);
					}
				}
			}

			/// <summary>
			/// Overridden. Inserts an element into the collection at the specified index.
			/// </summary>
			/// <param name="index">The zero-based index at which item should be inserted.</param>
			/// <param name="item">The Class Descriptor object to insert.</param>
			new public void Insert(int index, EntityDescriptor item)
			{
				if (item != null)
				{
					item.EntityDiagram = m_Owner;
					base.Insert(index, item);

					RegisterRelations(item);
				}
			}

			/// <summary>
			/// Overridden. Removes the first occurrence of a specific object from the collection.
			/// </summary>
			/// <param name="item">The Class Descriptor object to remove from the collection.</param>
			new public bool Remove(EntityDescriptor item)
			{
				// The descriptor is detached and its relations unregistered only when the base
				// removal actually found the item; otherwise the result is false and nothing
				// changes.
				if (base.Remove(item))
				{
					item.EntityDiagram = null;
					UnRegisterRelations(item);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Overridden. Removes the element at the specified index of the collection.
			/// </summary>
			/// <param name="index">The zero-based index of the element to remove.</param>
			new public void RemoveAt(int index)
			{
				// The item is read before removal, because once RemoveAt runs the same index
				// refers to the next element.
				EntityDescriptor item = base[index];
				if (item != null)
				{
					base.RemoveAt(index);

					item.EntityDiagram = null;
					UnRegisterRelations(item);
				}
			}

			/// <summary>
			/// Finds the Class Descriptor object in the collection with the specified name.
			/// The search is not case-sensitive.
			/// </summary>
			/// <param name="name">The name of the Class Descriptor to find.</param>
			public EntityDescriptor Find(string name)
			{
				// Uses the invariant culture with case ignored, so "order" finds a descriptor
				// named "Order".
				return Find(name, StringComparison.InvariantCultureIgnoreCase);
			}

			/// <summary>
			/// Finds the Class Descriptor object in the collection with the specified name using 
			/// the specified comparer.
			/// </summary>
			/// <param name="name">The name of the Class Descriptor to find.</param>
			/// <param name="c">One of the enumeration values that specifies the rules for the 
			/// search.</param>
			public EntityDescriptor Find(string name, StringComparison c)
			{
				// Returns the first match in list order, or null when none matches.
				foreach (EntityDescriptor descriptor in this)
				{
					if (descriptor.Name.Equals(name, c))
					{
						return descriptor;
					}
				}

				return null;
			}

			/// <summary>
			/// Finds all the Class Descriptor object in the collection with the specified name 
			/// using the specified comparer.
			/// </summary>
			/// <param name="name">The name of the Class Descriptor to find.</param>
			/// <param name="c">One of the enumeration values that specifies the rules for the 
			/// search.</param>
			public List<EntityDescriptor> FindAll(string name, StringComparison c)
			{
				// Returns an empty list rather than null when nothing matches, so callers can read
				// Count directly.
				List<EntityDescriptor> descriptors = new List<EntityDescriptor>();

				foreach (EntityDescriptor descriptor in this)
				{
					if (descriptor.Name.Equals(name, c))
					{
						descriptors.Add(descriptor);
					}
				}

				return descriptors;
			}

			/// <summary>
			/// Registers all the relations in the specified class descriptor to the member variable.
			/// </summary>
			/// <param name="item">The Class Descriptor object to specifies all the members need to 
			/// register.</param>
			public void RegisterRelations(EntityDescriptor item)
			{
				// Walks every accordion of the descriptor and every list item in it that has
				// relations.
				foreach (EntityAccordion i in item.Accordions)
				{
					foreach (EntityAccordion.ListBoxItem j in i.List.Items.Values)
					{
						if (j.HasRelation)
						{
							// Only the first relation of each list item is examined: if it is
							// already registered the loop stops, otherwise it is registered and
							// the loop stops, so at most one relation per list item is registered
							// here.
							foreach (RelationBase k in j._relationsList)
							{
								if (k.Registered)
								{
									break;
								}

								m_Owner.Register(k);
								break;
							}
						}
					}
				}
			}

			/// <summary>
			/// Unregisters all the relations in the specified class descriptor from the member variable.
			/// </summary>
			/// <param name="item">The Class Descriptor object to specifies all the members need to 
			/// unregister.</param>
			public void UnRegisterRelations(EntityDescriptor item)
			{
				// Unlike registration, every registered relation of every list item is removed
				// from the owner's index.
				foreach (EntityAccordion i in item.Accordions)
				{
					foreach (EntityAccordion.ListBoxItem j in i.List.Items.Values)
					{
						if (j.HasRelation)
						{
							foreach (RelationBase k in j._relationsList)
							{
								if (k.Registered)
								{
									m_Owner.UnRegister(k);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Backing field for ReadOnly, which stores the value only when it differs from the current
		/// one.
		/// </summary>
		protected bool _readOnly;

		/// <summary>
		/// 类型实体集合
		/// </summary>
		public EntityDescriptorList Entities
		{
			// The list is created in InitializeComponents, so this is null when that method was
			// skipped in the constructor.
			get { return m_Entities; }
		}

		/// <summary>
		/// 移动标记
		/// </summary>
		public MovingMarker MovingMarker
		{
			get { return m_MovingMarker; }
			set { SetMovingMarker(value); }
		}

		/// <summary>
		/// 是否只读
		/// </summary>
		public bool ReadOnly
		{
			get { return _readOnly; }
			set
			{
				if (_readOnly != value)
				{
					_readOnly = value;
				}
			}
		}

		/// <summary>
		/// 扩展标记
		/// </summary>
		public WideningMarker WideningMarker
		{
			get { return m_WideningMarker; }
			set { SetWideningMarker(value); }
		}

		/// <summary>
		/// 虚拟控件
		/// </summary>
		private VirtualControlBase m_ActiveItem;

		/// <summary>
		/// 类型实体集合
		/// </summary>
		private EntityDescriptorList m_Entities;

		/// <summary>
		/// 指向光标位置的虚拟控件
		/// </summary>
		private VirtualControlBase m_HoverItem;

		/// <summary>
		/// 光标已进入的虚拟控件
		/// </summary>
		private VirtualControlBase m_EnteredItem;
		
		/// <summary>
		/// 类型关系索引
		/// </summary>
		private Dictionary<string, List<RelationBase>> m_Indexes;

		/// <summary>
		/// 所属编辑器
		/// </summary>
		internal Editor Editor
		{
			get
			{
				// Returns the Editor only when the direct parent is a Panel, taking the fourth
				// ancestor up; any other parent yields null.
				return Parent is Panel ? (Parent.Parent.Parent.Parent as Editor) : null;
			}
		}

		/// <summary>
		/// Maps a destination entity name to every relation that points at it. The dictionary uses
		/// its default, case-sensitive comparer, so names that differ only in case are separate
		/// keys even though most FindAll lookups in Register ignore case.
		/// </summary>
		internal IDictionary<string, List<RelationBase>> Indexes
		{
			get { return m_Indexes; }
		}

		/// <summary>
		/// Entities above a dragged entity that overlapped it when the drag step began; filled by
		/// the "before" pass of RepaintEntityMovement and read by its "after" pass.
		/// </summary>
		private List<EntityDescriptor> m_DescriptorsWillRepaint;

		/// <summary>
		/// Offscreen snapshot of the control shared by all repaint methods; each blit to the window
		/// disposes it, so a new one is created by every "before" call.
		/// </summary>
		private Bitmap m_RepaintImage;

		/// <summary>
		/// 移动标记
		/// </summary>
		private MovingMarker m_MovingMarker;

		/// <summary>
		/// 可调整大小的标记
		/// </summary>
		private WideningMarker m_WideningMarker;

		/// <summary>
		/// 实体图的构造方法
		/// </summary>
		public EntityDiagram()
		{
			//注意：在设计模式下, 需指明不执行初始化方法
			if (DesignMode)
			{
				// When this returns, InitializeComponents does not run and the entity list and
				// relation index stay null.
				return;
			}

			//初始化
			InitializeComponents();
		}

		/// <summary>
		/// 注册类型关系
		/// </summary>
		/// <param name="r">类型关系</param>
		public void Register(RelationBase r)
		{
			// Binds r to the entity or entities named by its destination, records it in the index,
			// and clones it for each extra entity carrying that name.
			List<RelationBase> references = null;

			List<EntityDescriptor> descriptors = null;

			// Class references match names exactly; every other relation kind matches ignoring
			// case.
			if (r is ClassReference)
			{
				descriptors = Entities.FindAll(r.EntityDestinationName, StringComparison.InvariantCulture);
			}
			else
			{
				descriptors = Entities.FindAll(r.EntityDestinationName, StringComparison.InvariantCultureIgnoreCase);
			}

			// An existing key gets r appended only if not already present, so registering the same
			// relation twice does not duplicate it in the index.
			if (Indexes.ContainsKey(r.EntityDestinationName))
			{
				references = Indexes[r.EntityDestinationName];
				if (!references.Contains(r))
				{
					references.Add(r);
					r.Registered = true;
				}
			}
			else
			{
				references = new List<RelationBase>();
				references.Add(r);
				Indexes.Add(r.EntityDestinationName, references);
				r.Registered = true;
			}

			// With no matching entity, r stays in the index with its descriptor unchanged, and the
			// Add handler in EntitiesChanged binds it later when such an entity arrives.
			if (descriptors != null)
			{
				if (descriptors.Count == 1)
				{
					r.EntityDescriptor = descriptors[0];
				}
				else if (descriptors.Count > 1)
				{
					// Several entities share the name: r is bound to one of them and a clone is
					// made for each of the others.
					RelationBase clone = null;

					//尝试获取与关系来源同名的实体描述器
					foreach (EntityDescriptor item in descriptors)
					{
						// The entity that owns the relation's origin is preferred as the target
						// when it is among the matches.
						if (item == r.Origin.EntityDescriptor)
						{
							r.EntityDescriptor = item;
							break;
						}
					}

					//如果不存在与关系来源同名的实体描述器
					if (r.EntityDescriptor == null)
					{
						r.EntityDescriptor = descriptors[0];
					}

					// The chosen target is taken out of the match list so the loop below clones
					// only for the rest; for example 3 matches give r one target and 2 clones.
					descriptors.Remove(r.EntityDescriptor);

					for (int i = 0; i < descriptors.Count; i++)
					{
						// Each clone is wired everywhere the original is: the origin item's
						// relation list, the origin entity's associated list and the index, before
						// getting its own target.
						clone = r.Clone() as RelationBase;
						clone.Origin._relationsList.Add(clone);

						if (clone.Origin.EntityDescriptor != null)
						{
							clone.Origin.EntityDescriptor.RelationListAssociated.Add(clone);
						}

						references.Add(clone);

						clone.Registered = true;

						clone.EntityDescriptor = descriptors[i];
					}
				}
			}
		}

		/// <summary>
		/// 取消注册类型关系
		/// </summary>
		/// <param name="r">类型关系</param>
		public bool UnRegister(RelationBase r)
		{
			// Returns true only when r was found under its destination name and removed; the key
			// stays in the index even when its list becomes empty.
			bool b = false;

			if (Indexes.ContainsKey(r.EntityDestinationName))
			{
				List<RelationBase> references = Indexes[r.EntityDestinationName];
				if (references.Contains(r))
				{
					b = references.Remove(r);
					if (b)
					{
						r.EntityDescriptor = null;
						r.Registered = false;
					}
				}
			}

			return b;
		}

		/// <summary>
		/// 根据原属性信息移除类型关系
		/// </summary>
		/// <param name="origin">关系来源实体</param>
		/// <param name="propertyName">关系来源属性名</param>
		/// <param name="entityDestinationName">关系指向实体名</param>
		public bool RemoveRelation(EntityDescriptor origin, string propertyName, string entityDestinationName)
		{
			// A null origin or an empty destination name returns false without touching the index.
			if (origin == null || string.IsNullOrEmpty(entityDestinationName))
			{
				return false;
			}

			if (Indexes.ContainsKey(entityDestinationName))
			{
				List<RelationBase> references = Indexes[entityDestinationName];
				// Matches are collected first and removed in a second loop, because removing from
				// the list while enumerating it would throw.
				List<RelationBase> removed = new List<RelationBase>();
				foreach (RelationBase i in references)
				{
					if (object.ReferenceEquals(i.Origin.EntityDescriptor, origin) && i.Origin.Text == propertyName)
					{
						removed.Add(i);
					}
				}
				// Each removed relation is detached from its origin list item, from its target
				// entity's associated list, and marked unregistered.
				foreach (RelationBase i in removed)
				{
					if (references.Remove(i))
					{
						i.Origin.RemoveRelation(i);

						if (i.EntityDescriptor != null)
						{
							i.EntityDescriptor.RelationListAssociated.Remove(i);
							i.EntityDescriptor = null;
						}

						i.Registered = false;
					}
				}

				// Returns true whenever the destination key exists, even if no relation matched
				// the origin and property name.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Redraws one entity together with everything that overlaps it, directly or through a
		/// chain of overlaps, without invalidating the whole control.
		/// </summary>
		internal void Repaint(EntityDescriptor entity)
		{
			if (entity == null)
			{
				return;
			}

			// Entities not in this diagram are ignored.
			int i = Entities.IndexOf(entity);
			if (i > -1 && i < Entities.Count)
			{
				List<EntityDescriptor> descriptors = GetVisibleList(entity);

				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}
				// The current control surface is captured first so areas outside the affected set
				// keep their pixels.
				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				Graphics g = Graphics.FromImage(m_RepaintImage);
				// Shadows are cleared before any entity is drawn, so an old shadow cannot end up
				// over an entity painted earlier.
				foreach (EntityDescriptor i2 in descriptors)
				{
					if (i2.UseShadowing)
					{
						i2.PaintClearShadow(g, BackColor);
					}
				}
				// Entities are iterated in list order rather than set order, so lower entities are
				// drawn first and later ones end up on top.
				foreach (EntityDescriptor i2 in Entities)
				{
					if (descriptors.Contains(i2))
					{
						i2.PaintBackground(g);
						i2.Paint(g);
						i2.PaintTop(g);
					}
				}
				g.Dispose();

				// The finished bitmap is copied to the window in one draw and then released.
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		/// <summary>
		/// Includes p itself unconditionally, plus every visible entity whose rectangle or shadow
		/// touches p's rectangle or shadow; the result is then widened to all entities overlapping
		/// through chains.
		/// </summary>
		private List<EntityDescriptor> GetVisibleList(EntityDescriptor p)
		{
			List<EntityDescriptor> descriptors = new List<EntityDescriptor>();

			foreach (EntityDescriptor i in Entities)
			{
				// Any of the four pairings counts: body with body, p's body with the other's
				// shadow, p's shadow with the other's body, or shadow with shadow when both use
				// shadows.
				if ((i == p) || (i.Visible && (p.ClientRectangle.IntersectsWith(i.ClientRectangle) || (i.UseShadowing && p.ClientRectangle.IntersectsWith(i.ShadowRectangle)) || (p.UseShadowing && p.ShadowRectangle.IntersectsWith(i.ClientRectangle)) || (p.UseShadowing && i.UseShadowing && p.ShadowRectangle.IntersectsWith(i.ShadowRectangle)))))
				{
					descriptors.Add(i);
				}
			}

			if (descriptors.Count > 0)
			{
				UpdateDescriptorList(ref descriptors);
			}

			return descriptors;
		}

		/// <summary>
		/// Same overlap test as above but against a fixed rectangle such as a marker's bounds; only
		/// visible entities qualify.
		/// </summary>
		private List<EntityDescriptor> GetVisibleList(Rectangle r)
		{
			List<EntityDescriptor> descriptors = new List<EntityDescriptor>();

			foreach (EntityDescriptor i in Entities)
			{
				if (i.Visible && (r.IntersectsWith(i.ClientRectangle) || (i.UseShadowing && r.IntersectsWith(i.ShadowRectangle))))
				{
					descriptors.Add(i);
				}
			}

			if (descriptors.Count > 0)
			{
				UpdateDescriptorList(ref descriptors);
			}

			return descriptors;
		}

		/// <summary>
		/// Grows p to every visible entity that overlaps a member of p, repeating until nothing new
		/// is found; if A overlaps B and B overlaps C, starting from {A} the first pass adds B and
		/// the recursive pass adds C.
		/// </summary>
		private void UpdateDescriptorList(ref List<EntityDescriptor> p)
		{
			if (p == null)
			{
				p = new List<EntityDescriptor>();
			}

			// New finds go into a separate list and are appended after the scan, so p is not
			// modified while it is being enumerated.
			List<EntityDescriptor> d2 = new List<EntityDescriptor>();
			foreach (EntityDescriptor i in Entities)
			{
				foreach (EntityDescriptor j in p)
				{
					if ((i != j) && i.Visible && (j.ClientRectangle.IntersectsWith(i.ClientRectangle) || (i.UseShadowing && j.ClientRectangle.IntersectsWith(i.ShadowRectangle)) || (j.UseShadowing && j.ShadowRectangle.IntersectsWith(i.ClientRectangle)) || (i.UseShadowing && j.UseShadowing && j.ShadowRectangle.IntersectsWith(i.ShadowRectangle))) && !p.Contains(i) && !d2.Contains(i))
					{
						d2.Add(i);
					}
				}
			}
			if (d2.Count > 0)
			{
				foreach (EntityDescriptor i in d2)
				{
					p.Add(i);
				}
				// Recursion stops when a pass finds nothing or when p already holds as many items
				// as Entities.
				if (p.Count < Entities.Count)
				{
					UpdateDescriptorList(ref p);
				}
			}
		}

		/// <summary>
		/// 根据坐标获取实体
		/// </summary>
		/// <param name="x">横坐标</param>
		/// <param name="y">纵坐标</param>
		private EntityDescriptor GetEntityAt(int x, int y)
		{
			// Every entity is tested and the last hit wins; since later entities are painted later
			// and lie on top, this picks the topmost entity under the point.
			EntityDescriptor item = null;

			foreach (EntityDescriptor i in Entities)
			{
				if (i.Region.IsVisible(x, y))
				{
					item = i;
				}
			}
			return item;
		}

		/// <summary>
		/// 设置光标已进入的虚拟控件
		/// </summary>
		/// <param name="value">光标进入的虚拟控件</param>
		private void SetEnteredItem(VirtualControlBase value)
		{
			// Nothing is sent when the item is unchanged; otherwise the old item gets MouseLeave
			// and the new one MouseHover, each with null arguments.
			if (!object.ReferenceEquals(m_EnteredItem, value))
			{
				if (m_EnteredItem != null)
				{
					m_EnteredItem.MouseLeave(null);
				}

				m_EnteredItem = value;
				if (m_EnteredItem != null)
				{
					m_EnteredItem.MouseHover(null);
				}
			}
		}

		#region IControlPainter 成员

		public bool IsWinFormControl
		{
			get { return true; }
		}

		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// 重绘指定的绘图元素
		/// </summary>
		void IControlPainter.Repaint(VirtualControlBase c)
		{
			// Entities go through the overlap-aware repaint; any other element is drawn straight
			// onto the window in its three passes.
			if (c is EntityDescriptor)
			{
				Repaint(c as EntityDescriptor);
				return;
			}

			Graphics g = CreateGraphics();

			c.PaintBackground(g);
			c.Paint(g);
			c.PaintTop(g);

			g.Dispose();
		}

		/// <summary>
		/// 描绘绘图虚拟控件的移动过程
		/// </summary>
		/// <param name="c">要描绘移动效果的虚拟绘图控件</param>
		/// <param name="before">描绘前透明效果与否</param>
		/// <param name="drawToWindow">描绘到窗口与否</param>
		void IControlPainter.RepaintMovement(VirtualControlBase c, bool before, bool drawToWindow)
		{
			if (c is EntityDescriptor)
			{
				RepaintMovement(c as EntityDescriptor, before, drawToWindow);
				return;
			}
			else if (c is MovingMarker)
			{
				RepaintMovement(c as MovingMarker, before, drawToWindow);
				return;
			}
			else if (c is WideningMarker)
			{
				RepaintMovement(c as WideningMarker, before, drawToWindow);
				return;
			}

			// Handles elements that are neither entities nor markers, using the shared bitmap
			// across the before and after calls.
			Graphics g = null;

			// The before pass snapshots the control and erases the element's area with the
			// background color.
			if (before)
			{
				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}

				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				g = Graphics.FromImage(m_RepaintImage);
				c.PaintClear(g, BackColor);
			}
			else
			{
				// The after pass draws onto the bitmap created by the before pass, so a before
				// call must come first; the element gets Paint and PaintTop only, without
				// PaintBackground.
				g = Graphics.FromImage(m_RepaintImage);

				if (c.UseShadowing)
				{
					c.PaintClearShadow(g, BackColor);
				}

				c.Paint(g);
				c.PaintTop(g);
			}

			// The bitmap is disposed after the copy, so drawToWindow belongs on the last call of a
			// before/after sequence.
			if (drawToWindow)
			{
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		/// <summary>
		/// 描绘指定的绘图元素的移动效果
		/// </summary>
		internal void RepaintMovement(EntityDescriptor c, bool before, bool drawToWindow)
		{
			// Whole-diagram variant: the before pass clears the entire snapshot and the after pass
			// redraws every entity over it.
			if (c == null)
			{
				return;
			}

			Graphics g = null;

			// The snapshot is taken and then fully cleared, so only the background color remains
			// until the after pass paints.
			if (before)
			{
				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}
				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				g = Graphics.FromImage(m_RepaintImage);
				g.Clear(BackColor);
				g.Dispose();
			}
			else
			{
				// All entities are painted in list order, regardless of overlap.
				g = Graphics.FromImage(m_RepaintImage);
				foreach (EntityDescriptor i in Entities)
				{
					i.PaintBackground(g);
					i.Paint(g);
					i.PaintTop(g);
				}
				g.Dispose();
			}

			// The null check lets drawToWindow be passed with no bitmap ever created without
			// throwing.
			if (drawToWindow && m_RepaintImage != null)
			{
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		/// <summary>
		/// 只描绘与指定实体重叠的绘图元素的移动效果
		/// </summary>
		internal void RepaintEntityMovement(EntityDescriptor c, bool before, bool drawToWindow)
		{
			// Drag variant that touches only entities overlapping c: the before call draws what
			// lies under c and remembers what lies over it, and the after call draws c and
			// everything above.
			if (c == null)
			{
				return;
			}

			// Computed from c's current position, so the before call sees the old overlap set and
			// the after call the new one.
			List<EntityDescriptor> descriptors = GetVisibleList(c);

			Graphics g = null;
			EntityDescriptor i = null;
			int index;

			// The before pass must precede the after pass, since the after pass reads both the
			// bitmap and m_DescriptorsWillRepaint created here.
			if (before)
			{
				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}
				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				g = Graphics.FromImage(m_RepaintImage);
				// c's area is erased and overlapping shadows cleared so the entities below can be
				// redrawn without traces of c.
				c.PaintClear(g, BackColor);

				if (descriptors.Count > 0)
				{
					// c's own shadow is skipped here; it goes away with PaintClear on c.
					foreach (EntityDescriptor j in Entities)
					{
						if (descriptors.Contains(j) && j != c && j.UseShadowing)
						{
							j.PaintClearShadow(g, BackColor);
						}
					}

					//先描绘位于该实体之下的实体
					index = Entities.IndexOf(c);
					// Entities earlier in the list than c lie beneath it and are drawn now, before
					// c moves.
					for (int j = 0; j < index; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i))
						{
							i.PaintBackground(g);
							i.Paint(g);
							i.PaintTop(g);
						}
					}

					//记录位于该实体之上的实体
					m_DescriptorsWillRepaint = new List<EntityDescriptor>();
					// Entities later than c lie above it; they are recorded rather than drawn so
					// they can be painted over c after it moves.
					for (int j = index + 1; j < Entities.Count; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i))
						{
							m_DescriptorsWillRepaint.Add(i);
						}
					}
				}
				g.Dispose();
			}
			else
			{
				// The set is empty only when c is not in Entities, because GetVisibleList(c)
				// always adds c itself.
				g = Graphics.FromImage(m_RepaintImage);

				if (descriptors.Count > 0)
				{
					// Entities above c that overlap its new position but not its old one get their
					// shadows cleared, so shadows are not drawn twice.
					index = Entities.IndexOf(c);
					for (int j = index + 1; j < Entities.Count; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i) && !m_DescriptorsWillRepaint.Contains(i))
						{
							i.PaintClearShadow(g, BackColor);
						}
					}

					// Entities that were above c at the old position are merged in so they are
					// redrawn even if c has moved away from them.
					foreach (EntityDescriptor j in m_DescriptorsWillRepaint)
					{
						if (!descriptors.Contains(j))
						{
							descriptors.Add(j);
						}
					}

					// Painting starts at c's own index, so c is drawn first and every overlapping
					// entity above it follows in list order.
					for (int j = index; j < Entities.Count; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i))
						{
							i.PaintBackground(g);
							i.Paint(g);
							i.PaintTop(g);
						}
					}
				}
				else
				{
					// Fallback when no overlap set exists: c without its top layer, then the
					// recorded entities above it.
					c.PaintBackground(g);
					c.Paint(g);
					foreach (EntityDescriptor j in m_DescriptorsWillRepaint)
					{
						j.PaintBackground(g);
						j.Paint(g);
						j.PaintTop(g);
					}
				}
				g.Dispose();
			}

			// As in the other movement methods, the bitmap is shown and released only when
			// drawToWindow is set.
			if (drawToWindow && m_RepaintImage != null)
			{
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		/// <summary>
		/// 描绘指定的绘图元素的移动效果
		/// </summary>
		internal void RepaintMovement(MovingMarker c, bool before, bool drawToWindow)
		{
			// Null markers and markers with zero or negative width or height are ignored.
			if (c != null)
			{
				Rectangle r = c.ClientRectangle;

				if (r.Height <= 0 || r.Width <= 0)
				{
					return;
				}
			}
			else
			{
				return;
			}

			// Only entities under the marker's rectangle, widened through chained overlaps, are
			// redrawn.
			List<EntityDescriptor> descriptors = GetVisibleList(c.ClientRectangle);

			Graphics g = null;
			EntityDescriptor i = null;

			// The before pass restores what lies beneath the marker: it clears the marker area and
			// shadows, then redraws the affected entities bottom to top.
			if (before)
			{
				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}
				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				g = Graphics.FromImage(m_RepaintImage);
				c.PaintClear(g, BackColor);

				if (descriptors.Count > 0)
				{
					foreach (EntityDescriptor j in Entities)
					{
						if (descriptors.Contains(j) && j.UseShadowing)
						{
							j.PaintClearShadow(g, BackColor);
						}
					}

					for (int j = 0; j < Entities.Count; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i))
						{
							i.PaintBackground(g);
							i.Paint(g);
							i.PaintTop(g);
						}
					}
				}
				g.Dispose();
			}
			else
			{
				// The after pass only adds the marker's top layer onto the restored snapshot.
				g = Graphics.FromImage(m_RepaintImage);
				c.PaintTop(g);
				g.Dispose();
			}

			if (drawToWindow && m_RepaintImage != null)
			{
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		/// <summary>
		/// 描绘指定的绘图元素的移动效果
		/// </summary>
		internal void RepaintMovement(WideningMarker c, bool before, bool drawToWindow)
		{
			// Same rules as the moving-marker overload: null or empty markers are ignored.
			if (c != null)
			{
				Rectangle r = c.ClientRectangle;

				if (r.Height <= 0 || r.Width <= 0)
				{
					return;
				}
			}
			else
			{
				return;
			}

			// Only entities under the widening marker's rectangle, widened through chained
			// overlaps, are redrawn.
			List<EntityDescriptor> descriptors = GetVisibleList(c.ClientRectangle);

			Graphics g = null;
			EntityDescriptor i = null;

			if (before)
			{
				if (m_RepaintImage != null)
				{
					m_RepaintImage.Dispose();
				}
				m_RepaintImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				DrawToBitmap(m_RepaintImage, ClientRectangle);

				g = Graphics.FromImage(m_RepaintImage);
				c.PaintClear(g, BackColor);

				if (descriptors.Count > 0)
				{
					foreach (EntityDescriptor j in Entities)
					{
						if (descriptors.Contains(j) && j.UseShadowing)
						{
							j.PaintClearShadow(g, BackColor);
						}
					}

					for (int j = 0; j < Entities.Count; j++)
					{
						i = Entities[j];
						if (descriptors.Contains(i))
						{
							i.PaintBackground(g);
							i.Paint(g);
							i.PaintTop(g);
						}
					}
				}
				g.Dispose();
			}
			else
			{
				g = Graphics.FromImage(m_RepaintImage);
				c.PaintTop(g);
				g.Dispose();
			}

			if (drawToWindow && m_RepaintImage != null)
			{
				g = CreateGraphics();
				g.DrawImage(m_RepaintImage, 0, 0);
				g.Dispose();

				m_RepaintImage.Dispose();
			}
		}

		#endregion

		#region IPaintControl 重写

		/// <summary>
		/// 消息机制：在鼠标按下时触发的方法
		/// </summary>
		/// <param name="e">鼠标事件参数</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The context menu is reset on every press, so none stays attached from an earlier
			// click.
			ContextMenuStrip = null;

			base.OnMouseDown(e);

			// The topmost entity under the cursor becomes the active item and keeps receiving
			// events until the button is released.
			m_ActiveItem = GetEntityAt(e.X, e.Y);
			if (m_ActiveItem != null)
			{
				m_ActiveItem.MouseDown(e);
			}
		}

		/// <summary>
		/// 消息机制：在鼠标移动时触发的方法
		/// </summary>
		/// <param name="e">鼠标事件参数</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Without a pressed item, the hovered item follows the cursor; during a press it stays
			// fixed.
			if (m_ActiveItem == null)
			{
				m_HoverItem = GetEntityAt(e.X, e.Y);
			}
			else
			{
				// While pressed, an existing moving marker takes over as the active item; a
				// widening marker is used only when there is no moving marker.
				if (m_MovingMarker != null)
				{
					m_ActiveItem = m_MovingMarker;
				}
				else if (m_WideningMarker != null)
				{
					m_ActiveItem = m_WideningMarker;
				}

				m_HoverItem = m_ActiveItem;
			}

			// Enter and leave notifications fire only when the hovered item changes.
			if (!object.ReferenceEquals(m_EnteredItem, m_HoverItem))
			{
				SetEnteredItem(m_HoverItem);
			}

			if (m_HoverItem != null)
			{
				m_HoverItem.MouseMove(e);
			}
		}

		/// <summary>
		/// 消息机制：在鼠标移出时触发的方法
		/// </summary>
		/// <param name="e">鼠标事件参数</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Leaving the control sends MouseLeave to the last entered item and clears it.
			SetEnteredItem(null);
		}

		/// <summary>
		/// 消息机制：在鼠标松开时触发的方法
		/// </summary>
		/// <param name="e">鼠标事件参数</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// Release goes to the item that got the press, even if the cursor is now elsewhere,
			// and then the press ends.
			if (m_ActiveItem != null)
			{
				m_ActiveItem.MouseUp(e);
				m_ActiveItem = null;
			}
		}

		/// <summary>
		/// 消息机制：在呈现窗口时触发的方法
		/// </summary>
		/// <param name="e">呈现界面事件参数</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Relation visibility is refreshed for every indexed relation before any entity is
			// drawn.
			foreach (KeyValuePair<string, List<RelationBase>> item in Indexes)
			{
				foreach (RelationBase i in item.Value)
				{
					i.CheckVisibleStatus();
				}
			}

			// Entities are drawn in list order, so later entities cover earlier ones, matching the
			// hit test in GetEntityAt.
			foreach (EntityDescriptor i in Entities)
			{
				i.PaintBackground(e.Graphics);
				i.Paint(e.Graphics);
				i.PaintTop(e.Graphics);
			}
		}

		/// <summary>
		/// 消息机制：在呈现窗口背景时触发的方法
		/// </summary>
		/// <param name="e">呈现界面事件参数</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The background is always a plain fill with BackColor.
			e.Graphics.Clear(BackColor);
		}

		/// <summary>
		/// 释放资源
		/// </summary>
		/// <param name="disposing">是否释放</param>
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed guard makes a repeated call do nothing.
			if (!IsDisposed)
			{
				if (disposing)
				{
					foreach (EntityDescriptor i in Entities)
					{
						i.Dispose();
					}

					if (m_RepaintImage != null)
					{
						m_RepaintImage.Dispose();
					}
				}

				base.Dispose(disposing);
			}
		}
		#endregion

		/// <summary>
		/// 设置移动标记
		/// </summary>
		/// <param name="value">移动标记</param>
		private void SetMovingMarker(MovingMarker value)
		{
			// Assigning the same marker again does nothing; a different one replaces and disposes
			// the old marker.
			if (!object.ReferenceEquals(m_MovingMarker, value))
			{
				if (m_MovingMarker != null)
				{
					m_MovingMarker.EntityDiagram = null;
					// The entered reference is cleared so a later SetEnteredItem does not send
					// MouseLeave to the disposed marker.
					if (object.ReferenceEquals(m_EnteredItem, m_MovingMarker))
					{
						m_EnteredItem = null;
					}
					m_MovingMarker.Dispose();
				}

				m_MovingMarker = value;
				if (m_MovingMarker != null)
				{
					m_MovingMarker.EntityDiagram = this;
				}
			}
		}

		/// <summary>
		/// 设置可调整大小的标记
		/// </summary>
		/// <param name="value">可调整大小的标记</param>
		private void SetWideningMarker(WideningMarker value)
		{
			//如果实例不同
			if (!object.ReferenceEquals(m_WideningMarker, value))
			{
				//如果实例有效
				if (m_WideningMarker != null)
				{
					m_WideningMarker.EntityDiagram = null;
					if (object.ReferenceEquals(m_EnteredItem, m_WideningMarker))
					{
						m_EnteredItem = null;
					}
					m_WideningMarker.Dispose();
				}

				m_WideningMarker = value;
				if (m_WideningMarker != null)
				{
					m_WideningMarker.EntityDiagram = this;
				}
			}
		}

		#region UserControlBase 重写

		/// <summary>
		/// 初始化组件的方法
		/// </summary>
		protected virtual void InitializeComponents()
		{
			// UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer make the control draw
			// itself through a buffer, which OnPaint and OnPaintBackground rely on.
			if (!DesignMode)
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			}
			AllowDrop = true;

			// The list is given this control as owner, so descriptors added to it are attached
			// here and can register relations.
			m_Entities = new EntityDescriptorList(this);
			m_Entities.CollectionChanged += EntitiesChanged;

			// The index starts empty and is filled by Register as relations are added.
			m_Indexes = new Dictionary<string, List<RelationBase>>();
		}

		/// <summary>
		/// 当集合变化过后触发的方法
		/// </summary>
		/// <param name="sender">事件源头对象</param>
		/// <param name="e">集合变化过后的事件参数</param>
		protected virtual void EntitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Keeps relation targets in step with the entity list: an added entity picks up
			// relations waiting for its name, and a removed or replaced entity releases them.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				//添加的实体类型描述器，注册其相关类型名
				EntityDescriptor item = e.NewItems[0] as EntityDescriptor;
				// Clones are gathered here and attached after the loop, because adding to the
				// index list while iterating it would throw.
				List<RelationBase> difter = new List<RelationBase>();
				RelationBase r1 = null;
				object r2 = null;

				// Only the first new item is handled, and only when relations are already indexed
				// under its exact name.
				if (item != null && Indexes.ContainsKey(item.Name))
				{
					//将新实体类型描述器与类属性节点建立联系
					foreach (RelationBase r in Indexes[item.Name])
					{
						// An unbound relation, or one bound to an entity no longer in the diagram,
						// is rebound to the new entity; one bound to an entity still present is
						// cloned so both targets are linked.
						if (r.EntityDescriptor != item)
						{
							if (r.EntityDescriptor == null)
							{
								r.EntityDescriptor = item;
							}
							else if (Entities.Contains(r.EntityDescriptor))
							{
								r2 = r.Clone();
								if (r2 is RelationBase)
								{
									r1 = r2 as RelationBase;
									r1.EntityDescriptor = item;
									difter.Add(r1);
								}
							}
							else
							{
								r.EntityDescriptor = item;
							}
						}
					}

					// Each clone is wired into the origin item, the origin entity's associated
					// list and the index, and marked registered.
					if (difter.Count > 0)
					{
						foreach (RelationBase i in difter)
						{
							i.Origin._relationsList.Add(i);

							if (i.Origin.EntityDescriptor != null)
							{
								i.Origin.EntityDescriptor.RelationListAssociated.Add(i);
							}

							Indexes[i.EntityDestinationName].Add(i);

							i.Registered = true;
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				// Origin list items are gathered without duplicates so ShrinkRelation runs once
				// per item even when several relations share it.
				EntityDescriptor item = null;
				UniqueCollection<EntityAccordion.ListBoxItem> list = new UniqueCollection<EntityAccordion.ListBoxItem>();

				if (e.OldItems != null && e.OldItems.Count > 0)
				{
					foreach (object o in e.OldItems)
					{
						//剔除的若为实体类型描述器，解除其相关类型的外键索引
						if (o is EntityDescriptor)
						{
							item = o as EntityDescriptor;
							// Every relation indexed under the removed entity's name is unbound,
							// whichever same-named entity it pointed at.
							if (Indexes.ContainsKey(item.Name))
							{
								foreach (RelationBase r in Indexes[item.Name])
								{
									r.EntityDescriptor = null;

									if (!list.Contains(r.Origin))
									{
										list.Add(r.Origin);
									}
								}
							}
						}
					}

					// ShrinkRelation is called only after all removed items are processed, once
					// for each origin list item collected.
					if (list.Count > 0)
					{
						foreach (EntityAccordion.ListBoxItem i in list)
						{
							i.ShrinkRelation();
						}
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Replace)
			{
				//被替换的实体类型描述器，解除其相关类型的外键索引
				EntityDescriptor item = e.OldItems[0] as EntityDescriptor;
				List<RelationBase> difter = new List<RelationBase>();

				// Only relations bound to the replaced descriptor are unbound; the new descriptor
				// is not bound here.
				if (item != null && Indexes.ContainsKey(item.Name))
				{
					foreach (RelationBase r in Indexes[item.Name])
					{
						if (r.EntityDescriptor == item)
						{
							r.EntityDescriptor = null;
							// Unbound relations whose position in their origin's relation list is
							// greater than zero are collected; one at position zero is left
							// unbound but attached.
							int j = r.Origin._relationsList.IndexOf(r);
							if (j > 0)
							{
								difter.Add(r);
							}
						}
					}

					// Removal from the origin happens after the loop, since RemoveRelation may
					// change lists the loop is reading.
					foreach (RelationBase r in difter)
					{
						r.Origin.RemoveRelation(r);
					}
				}
			}
		}
		#endregion
	}
}
