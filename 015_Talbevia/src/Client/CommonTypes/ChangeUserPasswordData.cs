/*
 * Carries the old and new passwords for a password change; the typed Clone copies both into a new
 * instance.
 */
using System;

namespace Talbevia.Client.CommonTypes
{
    public class ChangeUserPasswordData : ICloneable
    {
        /// <summary>
        /// Old password.
        /// </summary>
        public string OldPassword { get; set; }
        /// <summary>
        /// New password.
        /// </summary>
        public string NewPassword { get; set; }

        #region ICloneable Members
        /// <summary>
        /// Callers going through ICloneable get an object, while direct callers get the typed copy
        /// from the public Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        public ChangeUserPasswordData Clone()
        {
            return new ChangeUserPasswordData
            {
                OldPassword = this.OldPassword,
                NewPassword = this.NewPassword
            };
        }
    }
}
