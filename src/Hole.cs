/*
 * Inverts the mask's raycast filter, so pointer hits inside its own rectangle are rejected and
 * hits outside it pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hole : Mask
{
    public override bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (!IsActive())
        {
            //这样写如果父容器失效了，mask也就失效了
            return true;
        }

        return !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
    }
}
