/*
 * Plain holder for a store product's id, localized title, description and price.
 */
using UnityEngine;
using EveryplayMiniJSON;

public class StoreProduct {
	public string 	productIdentifier;
	public string 	localizedTitle;
	public string 	localizedDescription;
	public string 	price;
}
