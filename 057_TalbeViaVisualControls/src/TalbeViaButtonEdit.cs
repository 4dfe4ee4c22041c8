/*
 * Extends the DevExpress ButtonEdit to act as an IInputControl. InputLocked replaces the context
 * menu with an empty one. IgnoreValidationOnButtonsClick makes a mouse-up over an enabled button
 * raise that button's click directly. Enabled and KeyDown from the interface are forwarded to the
 * base control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using TalbeVia.VisualControls.Interfaces;


namespace TalbeVia.VisualControls
{
  public class TalbeViaButtonEdit : DevExpress.XtraEditors.ButtonEdit, IInputControl
  {
    private System.ComponentModel.IContainer components;

    public bool InputLocked { get; set; }

    public Control GetControl()
    {
      return this;
    }

    public TalbeViaButtonEdit()
    {
      InitializeComponent();
    }

    protected override DXPopupMenu Menu
    {
      get
      {
        // A new empty menu is returned on each access while locked.
        return InputLocked ? new DXPopupMenu() : base.Menu;
      }
    }

    public bool IgnoreValidationOnButtonsClick { get; set; }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!IgnoreValidationOnButtonsClick)
      {
        base.OnMouseUp(e);
        return;
      }

      // Both hit infos are read before base.OnMouseUp so the check below sees the press and
      // release state as it was.
      EditHitInfo hitInfo = ViewInfo.CalcHitInfo(new Point(e.X, e.Y));
      EditHitInfo pressedInfo = ViewInfo.PressedInfo;

      base.OnMouseUp(e);

      // A normal press and release on the same button is left to the base handling, so the click
      // is not raised a second time.
      if (AllowButtonPress
        && !hitInfo.IsEmpty
        && ViewInfo.CompareHitInfo(hitInfo, pressedInfo)
        && hitInfo.HitTest == EditHitTest.Button)
      {
        return;
      }

      // Otherwise, any release over an enabled button raises its click here.
      if ((!hitInfo.IsEmpty) && (hitInfo.HitTest == EditHitTest.Button))
      {
        var b = hitInfo.HitObject as EditorButtonObjectInfoArgs;
        if ((b != null) && (b.Button.Enabled))
          OnClickButton(b);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    bool IInputControl.Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        base.Enabled = value;
      }
    }

    event KeyEventHandler IInputControl.KeyDown
    {
      add
      {
        base.KeyDown += value;
      }
      remove
      {
        base.KeyDown -= value;
      }
    }
  }
}
