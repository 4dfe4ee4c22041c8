using TalbeVia.Designer.DataLayer;

namespace TalbeVia.Designer.Host.CardPackageHandler
{
    /// <summary>
    /// class containing data to store inside list on gui
    /// </summary>
    public class PackageItem
    {
        public PackageItem(CardEntry card)
        {
            Card = card;
            // Every item starts as NotRunned; SetStatus is the only way to change it afterwards.
            _currentStatus = Status.NotRunned;
        }
        
        /// <summary>
        /// Leaves Card null, so the manager's filters and FindCard would throw on this item until
        /// Card is assigned.
        /// </summary>
        public PackageItem()
        {
            _currentStatus = Status.NotRunned;
        }

        /// <summary>
        /// CardEntry entity
        /// </summary>
        public CardEntry Card { get; set; }

        /// <summary>
        /// if card get error state use this message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// keep actual state of this item
        /// </summary>
        public Status Status
        {
            get { return _currentStatus; }
        }

        /// <summary>
        /// set new status for item and notify list to refresh status image
        /// </summary>
        /// <param name="newStatus"></param>
        public void SetStatus(Status newStatus)
        {
            // The status is stored before handlers run, so a handler reading Status sees the new
            // value. Handlers are raised on the caller's thread.
            _currentStatus = newStatus;
            // With no subscriber the status still changes, only nobody is told.
            if (StatusChanged != null)
                StatusChanged(this);
        }


        /// <summary>
        /// event delegate for list item to notify gui about his status change
        /// </summary>
        /// <param name="card"></param>
        public delegate void StatusEventHandler(PackageItem card);

        /// <summary>
        /// event procedure for list to do something if status was changed
        /// </summary>
        public event StatusEventHandler StatusChanged;

        //internal status state
        private Status _currentStatus;
    }
}
