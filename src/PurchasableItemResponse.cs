/*
 * Base reply for purchases, with currency totals and a NewCards list that it does not parse
 * itself.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class PurchasableItemResponse : GameServiceResponse {
	public PurchasableItemResponse( JSONObject json ) : base( json ) { }

	public int hc { get; set; }
	public int sc { get; set; }
	public int sc2 { get; set; }
	public List<ServiceDeckCardData> NewCards;
}
