using UnityEngine; 

/**
 * A DynamicList contains a number of custom data elements stacked on top
 * of each other. Elements can be inserted and deleted before or after 
 * and will automatically be repositioned to accomodate the new list position
 * based on a formula and the element sizes.
 */

public interface IDynamicList
{
    /** 
     * Return the total number of elements in a list.
     */
    int numElements();

    /** 
     * Return the fixed element size.
     */
    float elementSize() ;
}
