namespace TalbeVia.BusinessObjects.Interfaces
{
}
