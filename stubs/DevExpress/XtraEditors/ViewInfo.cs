// Stand-in for the DevExpress library: hit testing of editors (which button lies under a point).
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.Drawing
{
	/// <summary>A button of an editor as drawn.</summary>
	public class EditorButtonObjectInfoArgs
	{
		public EditorButtonObjectInfoArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; }
	}
}

namespace DevExpress.XtraEditors.ViewInfo
{
	public enum EditHitTest { None, MaskBox, Button, Glyph }

	public class EditHitInfo
	{
		public static readonly EditHitInfo Empty = new EditHitInfo(EditHitTest.None, null);

		public EditHitInfo(EditHitTest hitTest, object hitObject) { HitTest = hitTest; HitObject = hitObject; }
		public EditHitTest HitTest { get; }
		public object HitObject { get; }
		public bool IsEmpty { get { return HitTest == EditHitTest.None; } }
	}

	/// <summary>Answers what part of an editor lies under a point; remembers where the mouse went down.</summary>
	public class BaseEditViewInfo
	{
		public BaseEditViewInfo(BaseEdit owner) { Owner = owner; owner.MouseDown += (s, e) => PressedInfo = CalcHitInfo(e.Location); }

		public BaseEdit Owner { get; }
		public EditHitInfo PressedInfo { get; private set; } = EditHitInfo.Empty;

		public virtual EditHitInfo CalcHitInfo(Point point)
		{
			// Hit testing here looks at child controls and their Tag for an EditorButton, while
			// DevExpress editors paint their buttons and test drawn bounds; any other child
			// besides InnerControl counts as Glyph.
			var child = Owner.GetChildAtPoint(point);
			if (child == null) return EditHitInfo.Empty;
			var inner = child.GetChildAtPoint(child.PointToClient(Owner.PointToScreen(point)));
			var button = (inner ?? child).Tag as EditorButton;
			if (button != null) return new EditHitInfo(EditHitTest.Button, new EditorButtonObjectInfoArgs(button));
			return new EditHitInfo(child == Owner.InnerControl ? EditHitTest.MaskBox : EditHitTest.Glyph, null);
		}

		public bool CompareHitInfo(EditHitInfo a, EditHitInfo b)
		{
			if (a == null || b == null || a.HitTest != b.HitTest) return false;
			var ba = a.HitObject as EditorButtonObjectInfoArgs;
			var bb = b.HitObject as EditorButtonObjectInfoArgs;
			return ba == null ? bb == null : bb != null && ba.Button == bb.Button;
		}
	}
}
