namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Таблица списка поручений (резолюций).
    /// </summary>
    public class InstructionGrid : ObjectListGridView
    {
        public bool ShowDeleted
        {
            get { return ShowDeletedInstructions; }
            set { ShowDeletedInstructions = value; }
        }
    }
}
