/*
 * Wraps a shop item together with its sale data and derives its current state: price, discount,
 * new flag, limited edition, availability and stock. The sale data comes from CSV and can be
 * overwritten by a server status object. UpdateItemStatus must then run to recompute the derived
 * fields for a given time. Stock changes are staged in _newStock and only reach Stock when
 * UpdateItemStatus runs UpdateStocks. SetCostMultiplier scales the price computed by the last
 * UpdateItemStatus, so it must come after that call.
 */
using UnityEngine;
using System;
using static VirtualCurrency;

public class ShopProductProxy : CSVImport {

	/// <summary>
	/// A product counts as new for this many days from available_start.
	/// </summary>
	const int NEW_DURATION_DAYS = 16;

	ShopProductInfo _info;
	ShopItem _item;
	/// <summary>
	/// The price is set only by UpdateCurrentPrice and SetCostMultiplier, so it stays zero, and the
	/// product reads as free, until the first UpdateItemStatus.
	/// </summary>
	Credits _price;
	int _currentStock;
	bool _promotionExpired;
	/// <summary>
	/// Staged stock, copied into _currentStock on the next UpdateItemStatus.
	/// </summary>
	int _newStock;

	bool _hasDiscountPrice=false;
	bool _discounted=false;
	bool _available=false;
	bool _new=false;
	bool _bought = false;
	bool _limitedEdition=false;
	
	/// <summary>
	/// Used for CSV import. FromCSV fills _info but not _item, so ID, Details and Category need
	/// _item set some other way.
	/// </summary>
	public ShopProductProxy()
	{}
	
	/// <summary>
	/// This constructor sets no _info, yet the price and status methods read it.
	/// </summary>
	public ShopProductProxy(ShopItem abstractItem)
	{
		_item = abstractItem;
		_discounted = false;
		_promotionExpired = false;
		_bought = false;
	}
	
	public void FromCSV(CSVImporter importer)
	{
		_info = new ShopProductInfo();
		
		_info.FromCSV( importer );
		
		// Both stock values start from the CSV stock limit.
		_currentStock = 	_info.limited_stock;
		_newStock = 	 	_info.limited_stock;
		
		_available 		= !_info.remove;
		// A product is a limited edition when it has a stock limit or a valid limited_start date.
		_limitedEdition = _info.limited_stock>0 || DateTimeUtils.ValidDate(_info.limited_start);
		_hasDiscountPrice = _info.discount_coins>0 || _info.discount_gems>0;
		
		_info.quantity = 1;
	}
	
	/// <summary>
	/// A null status leaves everything unchanged. A non-null status overwrites every listed field,
	/// using defaults for missing numbers and booleans.
	/// </summary>
	public void UpdateItemStatusFromJSON( BC_Json.JsonObject status )
	{
		if (status!=null)
		{
			_info.available_start = 	status.ParseDate("available_start");
			_info.available_end = 		status.ParseDate("available_end");
			
			_info.limited_start = 		status.ParseDate("limited_start");
			_info.limited_end = 		status.ParseDate("limited_end");
			
			_info.discount_start = 		status.ParseDate("discount_start");
			_info.discount_end = 		status.ParseDate("discount_end");
			
			_info.remove = 			    status.ParseBool("remove",false);
			_info.remove_after_promotion = status.ParseBool("remove_after_promotion",false);
			
			_info.coins = 				status.ParseIntArray("coins");
			_info.gems = 				status.ParseIntArray("gems");
			
			_info.discount_coins = 		status.ParseInt("discount_coins",0);
			_info.discount_gems = 		status.ParseInt("discount_gems",0);
			
			// The server stock is only staged here; Stock shows it after the next
			// UpdateItemStatus.
			_newStock = 				status.ParseInt("current_stock",0);
		}
	}
	
	public Credits price
	{
		get{ return _price; }
	}

	public Credits GetUpgradePrice(int level)
	{
		Credits credit;
		// level indexes the per-level price arrays directly, so it must be within their length.
		credit.coins = _info.coins[level];
		credit.gems = _info.gems[level];
		return credit;
	}
	
	public int Stock
	{
		get{ return _currentStock; }
	}
	
	public ShopProductInfo Info
	{
		get{ return _info; }
	}
	
	public ShopItem Details
	{
		get{ return _item; }
	}
	
	public void UpdateCurrentStock(int stockQuantity)
	{
		_newStock = stockQuantity;
	}
	
	public void UpdateItemStatus( DateTime currentTime )
	{
		DateTime currentDate = DateTimeUtils.GetDate(currentTime);
		
		// Price, new flag and availability use the date-only value, while the limited-edition
		// check uses the full time. UpdateLimitedEdition reads _currentStock before UpdateStocks
		// copies the staged stock into it, so it sees the value from the previous update.
		UpdateCurrentPrice(currentDate);
		UpdateNew(currentDate);
		UpdateLimitedEdition(currentTime);
		UpdateAvailable(currentDate);
		UpdateStocks();
	}

	public void SetCostMultiplier(int mul)
	{
		// Multiplies before dividing, in integers. With mul 150 and 200 coins the result is 300;
		// with mul 33 and 10 coins it is 3, since the fraction is dropped.
		_price.coins = mul * _price.coins / 100;
		_price.gems = mul * _price.gems / 100;
	}
	
	public string ID { get{ return _item.id; } }
	public bool Discounted{ get{ return _discounted; } }
	public bool IsFree{ get{ return _price.coins==0 && _price.gems==0; } }
	public bool Removed{ get{ return _info.remove; } }
	
	/// <summary>
	/// Free products report true even when they are removed or outside their availability window.
	/// </summary>
	public bool IsAvailable()
	{
		if(_price.coins != 0 || _price.gems != 0)
			return _available;
		else
			return true;
	}

	public bool LimitedEdition{ get{ return _limitedEdition; } }
	public bool New{ get{ return _new; } }
	public bool ExpiredPromotion{ get{ return _promotionExpired; } }
	public bool Bought{ get{ return _bought; } set{ _bought = value; } }
	public int Quantity{ get{ return _info.quantity; } }
	public bool LimitedStockEdition{ get{ return _info.limited_stock>0;} }
	public bool LimitedEditionHasTimeLimit{ get{ return DateTimeUtils.ValidDate(_info.limited_end);} }
	public string Category { get { return _item.category; } }

	void UpdateStocks()
	{
		_currentStock = _newStock;
	}
	
	void UpdateCurrentPrice(DateTime currenTime)
	{
		_hasDiscountPrice = _info.discount_coins>0 || _info.discount_gems>0;
		
		if(!_hasDiscountPrice) 
		{
			_promotionExpired = false;
			_discounted = false;
		}
		else
		{
			// _discounted is the negation of the CheckDateRange result, and the discount price
			// applies only when _discounted is true.
			_promotionExpired = DateTimeUtils.CheckDateRange(currenTime, _info.discount_start, _info.discount_end);
			_discounted = !_promotionExpired;
		}
		
		if(_discounted)
		{
			_price.coins = _info.discount_coins;
			_price.gems  = _info.discount_gems;
		}
		else
		{
			// The regular price is the level-0 entry of the price arrays.
			_price.coins = _info.coins[0];
			_price.gems = _info.gems[0];
		}
	}
	
	void UpdateNew(DateTime currentTime)
	{
		// newEnd is computed even for an unset start, but it is used only when the start date is
		// valid.
		DateTime newEnd = DateTimeUtils.AddDays(_info.available_start, NEW_DURATION_DAYS);
		
		DateTime startTime = _info.available_start;
		
		if (DateTimeUtils.ValidDate(startTime)) {
			_new = DateTimeUtils.CheckDateRange(currentTime, startTime, newEnd);
		} else {
			_new = false;
		}
	}
	
	void UpdateLimitedEdition(DateTime currentTime)
	{
		// A stock limit takes precedence, and then a stock of 0 marks the promotion expired.
		// Otherwise a time limit applies only when both limited dates are valid, and it expires
		// once limited_end is not after currentTime. With neither, both flags keep their earlier
		// values.
		if(_info.limited_stock>0)
		{
			_limitedEdition = true;
			_promotionExpired = _currentStock == 0;
		}
		else if( DateTimeUtils.ValidDate(_info.limited_start) && DateTimeUtils.ValidDate(_info.limited_end))
		{
			_limitedEdition = true;
			_promotionExpired = DateTimeUtils.DeltaSeconds(_info.limited_end,currentTime) <= 0;
		}
	}
	
	void UpdateAvailable(DateTime currentTime)
	{
		// The checks run in order: a removed flag wins, then a valid start date still in the
		// future, then a valid end date already passed. Unset dates put no limit on availability.
		if( _info.remove )
		{
			_available = false;
		}
		else if( DateTimeUtils.ValidDate(_info.available_start) && DateTimeUtils.LessThan(currentTime,_info.available_start))
		{
			_available = false;
		}
		else if( DateTimeUtils.ValidDate(_info.available_end) && DateTimeUtils.GreaterThan(currentTime,_info.available_end))
		{
			_available = false;
		}
		else
		{
			_available = true;
		}
	}
}
