// Stand-in for FastReport: the report object, its template and prepared form.
using System;
using System.IO;
using System.Xml.Linq;
using FastReport.Data;

namespace FastReport
{
	/// <summary>
	/// Base of the report's objects.
	/// </summary>
	public class Base
	{
		public string Name { get; set; }

		/// <summary>
		/// The report the object belongs to.
		/// </summary>
		public Report Report { get; internal set; }
	}

	/// <summary>
	/// A report: a template (frx XML) with its data dictionary, prepared by the engine into a
	/// prepared report that can be saved, loaded and shown.
	/// </summary>
	public class Report : Base, IDisposable
	{
		private XElement _template = new XElement("Report");

		public Report()
		{
			base.Report = this;
			Dictionary = new Dictionary(this);
		}

		public Dictionary Dictionary { get; private set; }

		public bool Aborted { get; private set; }

		/// <summary>
		/// True once the engine has prepared the report (or a prepared report was loaded).
		/// </summary>
		public bool IsPrepared { get; private set; }

		public void Load(Stream stream)
		{
			Read(XDocument.Load(stream).Root);
			IsPrepared = false;
		}

		public void LoadPrepared(Stream stream)
		{
			Read(XDocument.Load(stream).Root);
			IsPrepared = true;
		}

		public void SavePrepared(Stream stream)
		{
			if (!IsPrepared)
				throw new InvalidOperationException("The report is not prepared.");
			new XDocument(Write()).Save(stream);
		}

		public void SetParameterValue(string complexName, object value)
		{
			Dictionary.SetParameterValue(complexName, value);
		}

		public bool Prepare()
		{
			Aborted = false;
			IsPrepared = new Engine.ReportEngine(this).Run();
			return IsPrepared;
		}

		public void Abort()
		{
			Aborted = true;
		}

		public void Dispose()
		{
			Dictionary = new Dictionary(this);
		}

		private void Read(XElement root)
		{
			_template = root;
			Name = (string)root.Attribute("ReportName") ?? (string)root.Attribute("Name");
			Dictionary = Dictionary.Read(this, root.Element("Dictionary"));
		}

		private XElement Write()
		{
			var root = new XElement(_template);
			root.Elements("Dictionary").Remove();
			root.AddFirst(Dictionary.Write());
			return root;
		}
	}
}

namespace FastReport.Engine
{
	/// <summary>
	/// Runs the preparation of a report. The stand-in builds no pages: the report is prepared
	/// unless it was aborted.
	/// </summary>
	public class ReportEngine
	{
		private readonly Report _report;

		public ReportEngine(Report report)
		{
			_report = report;
		}

		public bool Run()
		{
			return !_report.Aborted;
		}
	}
}
