/*
 * Serializable data for a mail rule: owner, order, enabled and inbox flags, target folder and a
 * collection of conditions, each pairing a column name and operation with an array of values.
 */
using System.Collections.Generic;

namespace TalbeVia.CommonTypes
{
  [System.Serializable()]
  public sealed class MailRuleData
  {
    private ICollection<MailRuleConditionInfo> _conditions;

    public long OwnerID { get; set; }

    public bool IsEnabled { get; set; }

    public long ID { get; set; }

    public string Name { get; set; }

    public int Order { get; set; }

    public long FolderID { get; set; }

    public bool IsExecuteNewAndInbox { get; set; }

    public ICollection<MailRuleConditionInfo> Conditions
    {
      // An empty array is substituted when the field is unset, so readers never get null. That
      // default is fixed-size, so Add on it throws NotSupportedException until a mutable
      // collection is assigned.
      get { return _conditions ?? (_conditions = new MailRuleConditionInfo[0]); }
      set { _conditions = value; }
    }
  }

  [System.Serializable()]
  public sealed class MailRuleConditionInfo
  {
    public RelativeOperation Operation { get; set; }

    public string ColumnName { get; set; }

    public object[] ValueData { get; set; }
  }
}
