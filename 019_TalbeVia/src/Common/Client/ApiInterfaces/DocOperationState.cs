namespace TalbeVia.Common.Client.ApiInterfaces
{
	/// <summary>
	/// Состояние операции над документом (значения атрибута State).
	/// </summary>
	public enum DocOperationState
	{
		Executing = 1,	//На выполнении
		Signed = 2,		//Выполнено
		Marked = 3,		//Отмечено об ознакомлении
		Denied = 4		//Отменено
	}
}
