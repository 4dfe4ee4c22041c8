// Stand-in for FastReport: the window and control that show a prepared report.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FastReport.Data;

namespace FastReport
{
	/// <summary>
	/// Window showing a prepared report.
	/// </summary>
	public class ReportForm : Form
	{
		public ReportForm(Report report)
		{
			Text = report.Name ?? "Report";
			Size = new Size(800, 600);
			Controls.Add(new View.PreviewControl(report) { Dock = DockStyle.Fill });
		}
	}
}

namespace FastReport.View
{
	/// <summary>
	/// Draws a prepared report: its name, parameters and data sources.
	/// </summary>
	public class PreviewControl : Control
	{
		private readonly Report _report;

		public PreviewControl(Report report)
		{
			_report = report;
			BackColor = Color.White;
			DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var lines = new[] { _report.Name ?? string.Empty }
				.Concat(_report.Dictionary.Parameters.Select(p => p.Name + ": " + p.Value))
				.Concat(_report.Dictionary.AllObjects.OfType<TableDataSource>().Select(t => t.Name));
			float y = 10;
			foreach (string line in lines)
			{
				e.Graphics.DrawString(line, Font, Brushes.Black, 10, y);
				y += Font.GetHeight(e.Graphics) + 2;
			}
		}
	}
}
