/*
 * Subclass of DottedScrollViewPager that adds no members of its own.
 */
using UnityEngine;

public class DottedItemViewPager : DottedScrollViewPager
{
}
