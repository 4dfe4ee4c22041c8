// Stand-in for the DevExpress library: skin registry and skin colours (no skins are drawn; colours are the system ones).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
	/// <summary>A named skin known to the skin manager.</summary>
	public class SkinContainer
	{
		public SkinContainer(string skinName) { SkinName = skinName; }
		public string SkinName { get; }
		public bool Loaded { get; private set; }
		public void Load() { Loaded = true; }
	}

	/// <summary>The registered skins.</summary>
	public class SkinManager
	{
		private readonly List<SkinContainer> _skins = new List<SkinContainer> { new SkinContainer("DevExpress Style"), new SkinContainer("Office 2007 Blue"), new SkinContainer("Office 2010 Blue") };

		public static SkinManager Default { get; } = new SkinManager();

		/// <summary>Lets forms take the skin; forms are drawn by the system here.</summary>
		public static void EnableFormSkins() { }

		public IEnumerable<SkinContainer> Skins { get { return _skins; } }

		/// <summary>Registers a skin library: it is listed under its assembly name.</summary>
		public void RegisterAssembly(Assembly assembly)
		{
			string name = assembly.GetName().Name;
			if (!_skins.Exists(s => s.SkinName == name)) _skins.Add(new SkinContainer(name));
		}
	}

	public class SkinImage
	{
		public Image Image { get; set; }
	}

	/// <summary>One element of a skin; the stand-in holds no images.</summary>
	public class SkinElement
	{
		public SkinImage Image { get; } = new SkinImage();
		public bool HasImage { get { return Image.Image != null; } }
	}

	/// <summary>Colours of a skin by name.</summary>
	public class SkinColors
	{
		public Color this[string name] { get { return CommonColors.GetSystemColor(name); } }
	}

	public class Skin
	{
		private readonly Dictionary<string, SkinElement> _elements = new Dictionary<string, SkinElement>();

		public SkinColors Colors { get; } = new SkinColors();

		public SkinElement this[string name]
		{
			get
			{
				SkinElement element;
				if (!_elements.TryGetValue(name, out element)) _elements[name] = element = new SkinElement();
				return element;
			}
		}
	}

	public static class CommonSkins
	{
		public const string SkinButton = "Button";
		public const string SkinGroupPanel = "GroupPanel";

		private static readonly Dictionary<string, Skin> Skins = new Dictionary<string, Skin>();

		public static Skin GetSkin(UserLookAndFeel lookAndFeel)
		{
			Skin skin;
			string name = lookAndFeel.ActiveSkinName ?? string.Empty;
			if (!Skins.TryGetValue(name, out skin)) Skins[name] = skin = new Skin();
			return skin;
		}
	}

	public static class CommonColors
	{
		public const string Control = "Control";
		public const string ControlText = "ControlText";
		public const string Window = "Window";
		public const string WindowText = "WindowText";
		public const string ReadOnly = "Control";

		/// <summary>The system colour named like the skin colour.</summary>
		public static Color GetSystemColor(string name)
		{
			var known = Color.FromName(name);
			return known.IsKnownColor ? known : SystemColors.Control;
		}
	}
}
