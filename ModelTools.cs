/*
 * Decides whether one D2Class is the same as, or an ancestor of, another by recursively following
 * the SuperD2ComponentObject chain upward. It is a single stateless helper with no shared data.
 */
using System;

namespace D2_Conversion
{
    /// <summary>
    /// Class tools where developed for checking inheritance and find base class 
    /// </summary>
    public static class ModelUtils        
    {
        /// <summary>
        /// Returns true if target equals theClass or any class reached by walking up theClass's
        /// parents. Each step needs both SuperD2Component and SuperD2ComponentObject set on the
        /// current class, or the walk returns false. So a class with no parent yields false, even
        /// against itself.
        /// </summary>
        public static Boolean CheckIfPointsToSameBaseClass(D2Class target, D2Class theClass)
        {
            if (theClass.SuperD2Component != null)
            {
                if (theClass.SuperD2ComponentObject != null)
                {
                    if (target == theClass)
                    {
                        return true;
                    }
                    else
                    {
                        if (target == theClass.SuperD2ComponentObject)
                        {
                            return true;
                        }
                        else
                        {
                            // Recursing on the parent checks target against the grandparent and so
                            // on, until a class without a resolved parent ends the walk.
                            return CheckIfPointsToSameBaseClass(target, theClass.SuperD2ComponentObject);
                        }
                    }
                }
                else
                    return false;
            }
            else
                return false;
        }
    }
}
