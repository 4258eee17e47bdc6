/*
 * Holds the sale records in insertion order; Insert and Remove keep each record's IsOnSale flag in
 * step with membership. The Sales and List properties return the same list, so edits made through
 * them bypass that flag.
 */
using System.Collections.Generic;

public class CharacterSales 
{	
	private List<CharacterOnSale> _sales;

	public CharacterSales()	
	{
		_sales = new List<CharacterOnSale>();
	}

	public List<CharacterOnSale> Sales
	{
		get
		{
			return _sales;
		}
	}

	public int Count
	{
		get
		{
			return _sales.Count;
		}
	}

	public int SoldAndExpiredCount()
	{
		// Counts records on sale that are sold or no longer active; for example, one sold and one
		// expired among three gives 2.
		return ListUtils.CountIf(_sales, obj => obj.IsOnSale && (obj.IsSold || !obj.IsActive));
	}

	public CharacterOnSale GetAtIndex(int index)
	{
		return _sales[index];
	}

	public void Insert(CharacterOnSale sale)
	{
		sale.IsOnSale = true;
		_sales.Add(sale);
	}

	public void Remove(CharacterOnSale sale)
	{
		_sales.Remove(sale);
		sale.IsOnSale = false;
	}

	public List<CharacterOnSale> List
	{
		get
		{
			return _sales;
		}
	}
	/// <summary>
	/// Returns the list's struct enumerator so foreach works directly on this class.
	/// </summary>
	public List<CharacterOnSale>.Enumerator GetEnumerator()
	{
		return _sales.GetEnumerator();
	}

	public void Clear ()
	{
		_sales.Clear ();
	}
}
