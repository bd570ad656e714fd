namespace MPSBilling
{
	/// <summary>
	/// One device as the collection protocols see it: its identity and its four piles of usage.
	/// </summary>
	public interface IDevice
	{
		string GetSerialNumber();
		string GetModelName();
		string GetModelNumber();
		string GetFwVersion();
		string GetFwDateCode();

		/// <summary>
		/// Each of these runs the device's queries for its pile once, then gives the pile.
		/// </summary>
		Pile TonerInfos { get; }
		Pile Consumables { get; }
		Pile PageCounts { get; }
		Pile EioInfo { get; }

		Pile TonerInfoPile { get; }
		Pile ConsumablesPile { get; }
		Pile PageCountsPile { get; }
		Pile EioInfoPile { get; }

		void QueryCompositeSnmpOidsValues();
		void DestroySnmpMgr();
	}
}
