/*
 * Lets a UI element be dragged while keeping the pointer's grab point. OnBeginDrag stores the
 * offset from pointer to element, OnDrag moves the target, and Update eases the element toward
 * that target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImageController : MonoBehaviour, IDragHandler,IBeginDragHandler
{
    private RectTransform rectTransform;
    private Vector2 offset;
    private Vector2 targetPosition;
    public float interpolationSpeed = 1000f;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        targetPosition = rectTransform.anchoredPosition;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out localPoint))
        {
            offset = rectTransform.anchoredPosition - localPoint;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out localPoint))
        {
            targetPosition = localPoint + offset;
        }
    }

   private void Update()
    {
        // Lerp clamps t to 1. At 60 fps, 0.0167*1000 is about 16.7, so the element snaps; easing
        // shows only when interpolationSpeed*deltaTime is under 1.
        rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, targetPosition, Time.deltaTime * interpolationSpeed);
    }

}
