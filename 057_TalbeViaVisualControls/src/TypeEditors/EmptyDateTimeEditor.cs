/*
 * Date-time editor that returns the incoming value unchanged, so no date picker is shown.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace TalbeVia.VisualControls.TypeEditors
{
	public class EmptyDateTimeEditor : DateTimeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object objectValue)
		{
			return objectValue;
		}
	}
}
