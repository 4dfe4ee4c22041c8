/*
 * Holds an old and a new password as a mutable pair and copies both into a fresh instance on
 * request.
 */
using System;

namespace Talbevia.Client.CommonTypes
{
    public class ChangePasswordData : ICloneable
    {

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        #region ICloneable Members

        /// <summary>
        /// The untyped interface method forwards to the typed Clone, so both produce identical
        /// copies.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        public ChangePasswordData Clone()
        {
            return new ChangePasswordData
                       {
                           OldPassword = OldPassword, 
                           NewPassword = NewPassword,
                       };
        }
    }
}
