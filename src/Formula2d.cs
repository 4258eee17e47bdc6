using UnityEngine; 

/**
* Formulas allow scalar functions to be easily created and evaluated at a given point.
* This allows for an Any->1 mapping, whereas Formula2D allows for an Any->Any mapping.
* Designed to work with DynamicList.
*/
public interface Formula2d
{
    /**
    * Evaluate a function at a given M x N point.
    */
    int eval(int x, int y);
}
