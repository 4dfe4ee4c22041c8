using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;
using TalbeVia.SmartControls.MultiValuesControl;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    /// <summary>
    /// Список исполнителей задания: каждый исполнитель в своём боксе, распознанный бокс хранит
    /// SubjectInfo исполнителя.
    /// </summary>
    public class ExecutorsControl : MultipleValuesControl
    {
        /// <summary>
        /// Ид исполнителей, загруженных последним UpdateValues, в их порядке.
        /// </summary>
        private List<Guid> _loadedIds = new List<Guid>();

        public ExecutorsControl()
        {
            MultipleValuesEditor.Recognized += MultipleValuesEditor_Recognized;
            MultipleValuesEditor.Unrecognized += MultipleValuesEditor_Unrecognized;
        }

        /// <summary>
        /// Имена сущностей, по которым идут автопоиск и распознавание.
        /// </summary>
        public List<string> AutoSearchEntityNames { get; set; }

        /// <summary>
        /// Текст справа от подписи.
        /// </summary>
        public string RightText { get; set; }

        /// <summary>
        /// Настраивает автопоиск по сущностям исполнителей и показывает исполнителей задания.
        /// </summary>
        public void InitControl(IRuntimeTask task, List<string> entityNames, IAutoSearchFilter autoSearchFilter)
        {
            AutoSearchEntityNames = entityNames;
            Init(autoSearchFilter);
            MultipleValuesEditor.Init(entityNames, autoSearchFilter);
            UpdateValues(((IExecutorsContainer)task).GetExecutorsSubjectInfo());
        }

        /// <summary>
        /// Заменяет боксы исполнителями из списка; они же становятся исходным состоянием для HasChanges.
        /// </summary>
        public void UpdateValues(IEnumerable<SubjectInfo> executors)
        {
            var list = executors.ToList();
            MultipleValuesEditor.ResetBoxes();
            foreach (var executor in list)
                MultipleValuesEditor.RecognizeNewValue(executor.Name, null).TagObject = executor;
            _loadedIds = list.Select(x => x.ID).ToList();
        }

        /// <summary>
        /// Исполнители распознанных боксов в порядке боксов.
        /// </summary>
        public IEnumerable<SubjectInfo> GetRecognizedBoxes()
        {
            return MultipleValuesEditor.GetAllRecognBoxes().Where(b => b.TagObject != null).Select(GetSubjectInfoFromMvTextBox).ToList();
        }

        /// <summary>
        /// Есть нераспознанный текст или состав и порядок исполнителей отличаются от загруженных.
        /// </summary>
        public bool HasChanges()
        {
            return IsAnyNotRecognBox() || !GetRecognizedBoxes().Select(x => x.ID).SequenceEqual(_loadedIds);
        }

        /// <summary>
        /// Распознаёт введённые имена; false, если какое-то осталось нераспознанным.
        /// </summary>
        public new bool Validate()
        {
            return !NeedValidate || ValidateData();
        }

        private void MultipleValuesEditor_Recognized(object sender, MvTextBoxEventArgs e)
        {
            // Бокс, заполненный из UpdateValues, получает SubjectInfo сразу после распознавания.
            if (e.Box.RecognizedObject != null)
                e.Box.TagObject = ReceiverCollection.GetMemberInfo(e.Box.RecognizedObject);
        }

        private void MultipleValuesEditor_Unrecognized(object sender, MvTextBoxEventArgs e)
        {
            e.Box.TagObject = null;
        }
    }
}
