/*
 * A panel base that can defer repaints. While invalidation is suspended, Invalidate only records
 * that a repaint was asked for. ResumeInvalidate then either performs one repaint or drops the
 * request. The generic subclass types Parent as a specific control type.
 */
using System.Windows.Forms;
namespace Telremex.Data.VSPEditor.Controls{
public abstract class PanelControlBase:Panel{bool _suspendInvalidate;
protected bool InvalidateQueryDelayed;
public bool IsSuspendInvalidate{get{return _suspendInvalidate;}}
public int X{get{return Location.X;}}
public int Y{get{return Location.Y;}}
public PanelControlBase(){}
public PanelControlBase(Control parent)
{
if(parent!=null)
{
parent.Controls.Add(this);
}
}
public virtual void Invalidate()
{
if(!_suspendInvalidate)
{
base.Invalidate();
}
else
{
InvalidateQueryDelayed=true;
}
}
/// <summary>
/// Example: after SuspendInvalidate, three Invalidate calls, and then ResumeInvalidate(true), one
/// repaint occurs; with false there is none. The pending flag is cleared either way.
/// </summary>
public virtual void ResumeInvalidate(bool invalidatePrevQuery)
{
_suspendInvalidate=false;
if(invalidatePrevQuery&&InvalidateQueryDelayed)
{
base.Invalidate();
InvalidateQueryDelayed=false;
}
else
{
InvalidateQueryDelayed=false;
}
}
public virtual void SuspendInvalidate()
{
_suspendInvalidate=true;
InvalidateQueryDelayed=false;
}
}
public abstract class PanelControlBase<PCtrl>:PanelControlBase where PCtrl:Control
{
/// <summary>
/// Returns null when the parent is not a PCtrl.
/// </summary>
public new PCtrl Parent{get{return base.Parent as PCtrl;}set{base.Parent=value;}}
public PanelControlBase(){}
public PanelControlBase(PCtrl parent):base(parent){}
}
}
