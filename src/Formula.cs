using UnityEngine; 

/**
* Formulas allow scalar functions to be easily created and evaluated at a given point.
* This allows for an Any->1 mapping, whereas Formula2D allows for an Any->Any mapping.
* Designed to work with DynamicList.
*/
public interface Formula<T>
{
    /**
    * Evaluate a function at a given integer point.
    */
    T eval(int val);

    /**
    * Linearly interpolate between values v1 and v2 using the percentage p in [0..1].
    */
    float lerp(int v1, int v2, float p);
}
