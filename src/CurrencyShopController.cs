/*
 * Abstract base that keeps the CreditsShop given to OnInit; subclasses fill pack items, purchase a
 * chosen pack and clean up in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


abstract class CurrencyShopController
{
	protected CreditsShop controller;
	
	public virtual void OnInit(CreditsShop shop)
	{
		controller = shop;
	}
	
	public abstract void OnDestroy();
	public abstract void FillSkuItem(IList availablePacks);
	
	public abstract void Purchase(CreditsSKU pack);
}
