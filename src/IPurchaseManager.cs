using System.Collections.Generic;

// The platform purchase manager as the store uses it.
public interface IPurchaseManager : IManager
{
	List<ServiceStoreItemData> Items { get; }
	bool IsTransactionPending { get; }
	string getBundleCost(string bundle_id);
	void RefreshItems();
	void Purchase(string identifier);
}
