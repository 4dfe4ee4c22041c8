/*
 * Names-recognition form contracts: the disposable base form yields a business object result, and
 * the vocabulary form adds an instruction property and a modal ShowDialog that takes auto-search
 * items, entity names, a filter template and an owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition
{
    public interface IVocNamesRecognForm : INamesRecognBaseForm, IDisposable
    {
        IInstruction Instruction
        {
            get;
            set;
        }

        DialogResult ShowDialog(IList<IAutoSearchItem> autoSearchItems, IList<string> autoSearchEntityNames, string filterTemplate, Form owner);
    }

    public interface INamesRecognBaseForm : IDisposable
    {
        IBusinessObject Result
        {
            get;
        }

    }
}
