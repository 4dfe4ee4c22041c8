/*
 * Performs a three-way merge of XML config files. It diffs the base old config against the user's
 * old config, passes that diff through ConfigPatch.ToUniversal with the base file and then ToLocal
 * with the new config, and applies the resulting patch to the new config to write the output.
 * Files come from -b:, -n:, -u: and -o: switches, and the optional -c deletes the intermediate
 * patch files afterwards. Intermediate files sit beside the output, with the output's name and
 * other extensions.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.XmlDiffPatch;
using TalbeVia.Tools.ConfigDiff;
using System.Xml;

namespace XmlMerge
{
	class Program
	{
		static void Main(string[] args)
		{
			// With fewer than four arguments the required switches can't all be present, so only
			// usage is printed and the exit code stays 0.
			if (args.Length < 4)
				Help();
			else
			{
				string base_old_config = null;
				string new_config = null;
				string user_old_config = null;
				string output_file_name = null;
				bool clClean = false;

				// Switches match on their first three characters, case-insensitively; a repeated
				// switch overwrites the earlier value and unknown ones are ignored. For example
				// "-N:app.config" sets new_config to the full path of app.config.
				foreach (string s in args)
					if (s.ToLower() == "-c")
						clClean = true;
					else if (s.Length >= 4)
						switch (s.Substring(0, Math.Min(3, s.Length)).ToLower())
						{
							case "-o:": output_file_name	= Path.GetFullPath(s.Substring(3)); break;
							case "-n:": new_config			= Path.GetFullPath(s.Substring(3)); break;
							case "-u:": user_old_config		= Path.GetFullPath(s.Substring(3)); break;
							case "-b:": base_old_config		= Path.GetFullPath(s.Substring(3)); break;
						}

				// Exit code 1 means a missing switch, 2 a missing input file, and 100 any
				// exception during the merge.
				if ( user_old_config == null || new_config == null || base_old_config == null || output_file_name == null)
				{
					Console.Error.WriteLine("One of required file names is not set");
					Help();
					Environment.ExitCode = 1;
				}
				else if (!File.Exists(new_config))
				{
					Console.Error.WriteLine("File [{0}] not found", new_config);
					Environment.ExitCode = 2;
				}
				else if (!File.Exists(base_old_config))
				{
					Console.Error.WriteLine("File [{0}] not found", base_old_config);
					Environment.ExitCode = 2;
				}
				else if (!File.Exists(user_old_config))
				{
					Console.Error.WriteLine("File [{0}] not found", user_old_config);
					Environment.ExitCode = 2;
				}
				else
				{
					try
					{
						// An existing output is first copied to a .bak file, overwriting an older
						// backup, because File.Create below truncates it.
						if (File.Exists(output_file_name))
						{
							String bakName = Path.ChangeExtension(output_file_name, "bak");
							ClearReadOnly(bakName);
							File.Copy(output_file_name, bakName, true);
						}

						string fPatch   = Path.ChangeExtension(output_file_name, "patch");		//Patch file that was built
						ClearReadOnly(fPatch);
						string fPatchU  = Path.ChangeExtension(output_file_name, "patch3");		// Patch file that adopted to universal change (Patching of base file, new file is target)
						ClearReadOnly(fPatchU);
						string fPatchNU = Path.ChangeExtension(output_file_name, "patchN");		// Patch that switch to local changes from universal  (Patching of new file, base file is target)
						ClearReadOnly(fPatchNU);

						XmlDiff xmldiff = new XmlDiff();
						ConfigPatch.SetOptions(xmldiff);

						using (XmlTextWriter writer = new XmlTextWriter(fPatch, Encoding.UTF8))
						{
							writer.Formatting = Formatting.Indented;

							xmldiff.Algorithm = XmlDiffAlgorithm.Precise;
							// Compare returns true when the files match, meaning no user changes,
							// so the new config is copied unchanged; this early return skips the
							// -c cleanup.
							if (xmldiff.Compare( base_old_config, user_old_config, false, writer ))
							{
								Console.WriteLine("No differences found");
								File.Copy(new_config, output_file_name, true);
								return;
							}


						}
						ConfigPatch.ToUniversal( base_old_config, fPatch, fPatchU );
						ConfigPatch.ToLocal( new_config, fPatchU, fPatchNU );

						using (Stream fPatchStream = File.OpenRead(fPatchNU))
						using (XmlTextReader reader = new XmlTextReader(fPatchStream))
						{
							using (Stream fOutputStream = File.Create(output_file_name))
							{
								XmlPatch p = new XmlPatch();
								p.Patch( new_config, fOutputStream, reader );
							}
						}

						if (clClean)
						{
							File.Delete(fPatch);
							File.Delete(fPatchNU);
							File.Delete(fPatchU);
						}

						Console.WriteLine("{0} bytes written", new FileInfo(output_file_name).Length);
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine(ex);
						Environment.ExitCode = 100;
					}
				}
			}
		}

		/// <summary>
		/// Resets every attribute to Normal, not only ReadOnly, and does nothing when the file is
		/// absent.
		/// </summary>
		private static void ClearReadOnly(string bak)
		{
			if (File.Exists(bak))
			{
				FileAttributes fa = File.GetAttributes(bak);
				if ((fa & FileAttributes.ReadOnly) != 0)
					File.SetAttributes(bak, FileAttributes.Normal);
			}
		}

		static void Help()
		{
			Console.WriteLine("Usage: XmlMerge -b:base_old_config_file -n:new_config_file -u:user_old_config_file -o:output_file_name");
		}
	}
}
