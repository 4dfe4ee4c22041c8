/*
 * Resolves type names for the designer and records the assembly of each type it finds, excluding
 * the core library that holds object, in RefencedAssemblies. All GetType overloads funnel into the
 * three-argument GetType, and assembly loading goes through GetAssembly(name, throwOnError).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Разрешение типов дизайнера; сборки найденных типов запоминаются - на них ссылается код карточки
	/// </summary>
	public class TypeResolutionService : ITypeResolutionService
	{
		private readonly List<Assembly> _assemblies = new List<Assembly>();

		/// <summary>
		/// Сборки, на которые ссылаются типы карточки
		/// </summary>
		public IList<Assembly> RefencedAssemblies
		{
			get { return _assemblies; }
		}

		public Assembly GetAssembly(AssemblyName name)
		{
			return GetAssembly(name, false);
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			try
			{
				// Any load failure is swallowed and turned into null unless throwOnError is set.
				// In that case the bare throw rethrows the original exception.
				return Assembly.Load(name);
			}
			catch
			{
				if (throwOnError)
				{
					throw;
				}
				return null;
			}
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			Assembly assembly = GetAssembly(name, false);
			return assembly == null ? null : assembly.Location;
		}

		public Type GetType(string name)
		{
			return GetType(name, false, false);
		}

		public Type GetType(string name, bool throwOnError)
		{
			return GetType(name, throwOnError, false);
		}

		/// <summary>
		/// Ищет тип по имени (с указанием сборки или без) среди загруженных сборок
		/// </summary>
		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			// Type.GetType finds assembly-qualified names, or plain names in the calling assembly
			// and core library. Otherwise every assembly already loaded in the AppDomain is
			// scanned, and the first match wins.
			Type type = Type.GetType(name, false, ignoreCase);
			if (type == null)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(name, false, ignoreCase);
					if (type != null)
					{
						break;
					}
				}
			}
			if (type == null)
			{
				if (throwOnError)
				{
					// With throwOnError an unknown name raises TypeLoadException.
					// LDDesignerLoader.LoadObject relies on this to abort a load.
					throw new TypeLoadException("Не найден тип " + name);
				}
				return null;
			}
			// Every successful lookup records its assembly. Repeated lookups add nothing new,
			// because ReferenceAssembly skips duplicates.
			ReferenceAssembly(type.Assembly.GetName());
			return type;
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			Assembly assembly = GetAssembly(name, false);
			// The list stays free of duplicates and never holds the core library.
			if (assembly != null && !_assemblies.Contains(assembly) && assembly != typeof(object).Assembly)
			{
				_assemblies.Add(assembly);
			}
		}
	}
}
