/*
 * Immutable value implementing ISelectedObjectData that carries one selected object ID, an array
 * of selected IDs and an entity name, all set once in the constructor.
 */
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// default(SelectedObjectData) leaves the ID at 0 and both references null.
  /// </summary>
  public struct SelectedObjectData : ISelectedObjectData
  {
    private readonly string _entityName;
    private readonly long _selectedObjectId;
    private readonly long[] _selectedObjectsIds;

    public SelectedObjectData(long selectedObjectId, long[] selectedObjectsIds, string entityName)
    {
      _entityName = entityName;
      // The array reference is stored as given, so later changes to the caller's array still show
      // through SelectedObjectsIds.
      _selectedObjectsIds = selectedObjectsIds;
      _selectedObjectId = selectedObjectId;
    }

    public long SelectedObjectId
    {
      get { return _selectedObjectId; }
    }

    public long[] SelectedObjectsIds
    {
      get { return _selectedObjectsIds; }
    }

    public string EntityName
    {
      get { return _entityName; }
    }
  }
}
