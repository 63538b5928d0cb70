/*
 * Reads a purchase verification reply: receipt details kept as strings, the new currency totals,
 * any granted cards and the opened item ID.
 */
using DorvaDex.Data;
using System;
using System.Collections.Generic;

public class VerifyPurchaseResponse : PurchasableItemResponse {
	
	public VerifyPurchaseResponse( JSONObject json ) : base( json ){
		// Amount and quantity stay as strings, with "0" as their passed defaults.
		gross_amount = json.ToJSONString( "expected_gross", "0" );
		currency_code = json.ToJSONString( "currency_type", "USD" );
		product_id = json.ToJSONString( "product_id", "com.kongregate.mobile.tyrant.t01" );
		quantity_purchased = json.ToJSONString( "quantity", "0" );
		purchase_type = json.ToJSONString( "purchase_type", "???" );

		hc = json.ToJSONInt( "new_hc", 0 );
		sc = json.ToJSONInt( "new_sc", 0 );
		sc2 = json.ToJSONInt( "new_salvage", 0 );

		if ( json.HasField( "receipt_json" ) ) {
			JSONObject receiptJson = json.GetField( "receipt_json" );
			// transaction_id takes the receipt object's raw baseString and otherwise stays null;
			// both it and the full object are printed to the console.
			transaction_id = receiptJson.baseString;
			Console.WriteLine( "Has receipt_json: " + transaction_id );
			Console.WriteLine( "receipt_json object tostring: " + receiptJson.ToString() );
		}

		// NewCards is never null after this constructor: a missing new_units gives an empty list.
		if ( json.HasField( "new_units" ) ) {
			NewCards = json.ToJSONList<ServiceDeckCardData>( "new_units" );
		} else {
			NewCards = new List<ServiceDeckCardData>();
		}
		item_id = json.ToJSONInt( "opened_item", 0 );
	}
	public string gross_amount { get; set; }
	public string currency_code { get; set; }
	public string product_id { get; set; }
	public string quantity_purchased { get; set; }
	public string transaction_id { get; set; }
	public string purchase_type { get; set; }
	public int item_id { get; set; }
}
