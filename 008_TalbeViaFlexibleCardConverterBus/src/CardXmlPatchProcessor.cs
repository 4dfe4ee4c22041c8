/*
 * Compiles C# patch sources found in a directory into in-memory assemblies and applies them one
 * after another to card XML text. All compiling happens at construction. Each source file is
 * compiled on its own, the first type of its assembly is instantiated and must implement
 * ICardXmlPatch, and any failure aborts construction with a CardXmlPatchException naming the file.
 * patchFiles and cardXmlPatches share indexes, which is how errors in ApplyPatches name the right
 * file.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.FlexibleCardConverter.BusinessLogic.Interfaces;
using TalbeVia.GuiBase;
using log4net;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
  public class CardXmlPatchProcessor : ICardXmlPatchProcessor
  {
    static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private string[] patchFiles;
    private ICardXmlPatch[] cardXmlPatches;
    readonly Microsoft.CSharp.CSharpCodeProvider codeCompiler = CodeDomHelper.GetCSharpCodeProvider();


    public CardXmlPatchProcessor(string cardXmlPatchesDirectory, string referencedAssembliesList)
    {
      CompilePatches(cardXmlPatchesDirectory, referencedAssembliesList);
    }

    private void CompilePatches(string cardXmlPatchesDirectory, string referencedAssembliesList)
    {
      var textList = GetCardXmlPatches(cardXmlPatchesDirectory);

      var semicolonCharacterArray = new char[] { ';' };
      // The list is separated by semicolons. The executing assembly is added as well, so patch
      // code can use the types defined here, including ICardXmlPatch.
      var referencedAssemblies = referencedAssembliesList.Split(semicolonCharacterArray);

      var compileParameters = new CompilerParameters(referencedAssemblies);

      var compilingAssemblyFilename = Assembly.GetExecutingAssembly().Location;
      compileParameters.ReferencedAssemblies.Add(compilingAssemblyFilename);

      compileParameters.GenerateInMemory = true;

      cardXmlPatches = new ICardXmlPatch[textList.Length];
      // Each source gets its own compilation, so one patch cannot refer to types declared in
      // another. A missing patch directory yields no sources and leaves cardXmlPatches empty.
      for (int i = 0; i < textList.Length; i++)
      {
        var patchCode = textList[i];
        var compileResults = codeCompiler.CompileAssemblyFromSource(
          compileParameters, new[] { patchCode });
        if (compileResults.Errors.HasErrors)
        {
          // The exception is thrown on the first entry of the collection, so only one message is
          // reported, with the line number joined directly to the error text.
          foreach (CompilerError err in compileResults.Errors)
          {
            throw new CardXmlPatchException(ErrorSeverity.Fatal,
              string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", @"errCardXmlPatchCompilationError"),
                patchFiles[i],
                err.Line + err.ErrorText),
              log);
          }
        }
        // Only the first type of the compiled assembly is used, so a patch file is expected to
        // declare a single class. CreateInstance relies on that class's parameterless constructor.
        var cardXmlPatchType = compileResults.CompiledAssembly.GetTypes().FirstOrDefault();
        if (cardXmlPatchType == null)
        {
          throw new CardXmlPatchException(ErrorSeverity.Fatal,
            string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", @"errCardXmlPatchCompilationNoClasses"),
              patchFiles[i]),
            log);
        }

        var cardXmlPatchInstance = compileResults.CompiledAssembly.CreateInstance(cardXmlPatchType.FullName);
        if (cardXmlPatchInstance == null)
        {
          throw new CardXmlPatchException(ErrorSeverity.Fatal,
            string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", @"errCardXmlPatchCompilationClassCreation"),
              patchFiles[i]),
            log);
        }

        var cardXmlPatch = cardXmlPatchInstance as ICardXmlPatch;
        if (cardXmlPatch == null)
        {
          throw new CardXmlPatchException(ErrorSeverity.Fatal,
            string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", @"errCardXmlPatchCompilationInterfaceNotImplemented"),
              patchFiles[i]),
            log);
        }

        cardXmlPatches[i] = cardXmlPatch;
      }
    }

    private string[] GetCardXmlPatches(string cardXmlPatchesDirectory)
    {
      if (!Directory.Exists(cardXmlPatchesDirectory))
      {
        log.InfoFormat(@"Директория для патчей XML-файлов не найдена: {0}", cardXmlPatchesDirectory);
        // The missing directory is created so that a later run finds it. No patches are loaded,
        // and patchFiles stays unset.
        CardXmlFileHelper.CreateOrClearDirectory(cardXmlPatchesDirectory);
        return new string[0];
      }

      patchFiles = Directory.GetFiles(cardXmlPatchesDirectory, Constants.CardXmlPathFileMask);
      // Sorting the paths fixes the order the patches run in, for example 01_a before 02_b,
      // whatever order the file system lists them in.
      Array.Sort(patchFiles);
      log.InfoFormat(@"Директория для патчей XML-файлов содержит {0} файлов", patchFiles.Length);
      var dlls = new string[patchFiles.Count()];
      // Each file's entire text is read as one compilation unit, at the same index as its path.
      for (int i = 0; i < patchFiles.Length; i++)
      {
        var pathFile = patchFiles[i];
        using (var sr = new StreamReader(pathFile))
        {
          dlls[i] = sr.ReadToEnd();
        }
      }
      return dlls;
    }

    /// <summary>
    /// Each patch receives the previous patch's output, so with patches A and B, B transforms what
    /// A returned. With no patches the input comes back unchanged.
    /// </summary>
    public string ApplyPatches(string cardXml)
    {
      for (int i = 0; i < cardXmlPatches.Length; i++)
      {
        try
        {
          cardXml = cardXmlPatches[i].Apply(cardXml);
        }
        catch (Exception ex)
        {
          throw new CardXmlPatchException(ErrorSeverity.Fatal,
            string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", @"errCardXmlPatchExecutionError"),
              patchFiles[i],
              ex.Message),
            log);
        }
      }
      return cardXml;
    }
  }
}
