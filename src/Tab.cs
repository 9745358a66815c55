/*
 * A Toggle that shows its target page while on and hides it while off, and can swap its on and off
 * graphics. On click it also records itself and its page in its TabGroup and hides the page that
 * group showed before.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tab : Toggle
{
    public GameObject targetPage;
    public bool isChangeActive;
    protected override void Start()
    {
        base.Start();
        if (targetPage)
            targetPage.SetActive(isOn);
        if (isChangeActive)
        {
            this.graphic.gameObject.SetActive(isOn);
            this.targetGraphic.gameObject.SetActive(!isOn);
        }

        // Keeps the page and graphics in step when the state changes from elsewhere, such as the
        // group switching this tab off.
        onValueChanged.AddListener(is_on =>
        {
            if (targetPage)
                targetPage.SetActive(is_on);
            if (isChangeActive)
            {
                this.graphic.gameObject.SetActive(is_on);
                this.targetGraphic.gameObject.SetActive(!is_on);
            }
        });
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        RefreshActive();
    }

    private void RefreshActive()
    {
        if (targetPage)
            targetPage.SetActive(isOn);
        if (group)
        {
            // The group must be a TabGroup, or this cast throws.
            var g = (TabGroup)group;
            g.currentSelectTab = this;
            if (g.currentActivityPage && g.currentActivityPage != targetPage && isOn)
                g.currentActivityPage.SetActive(false);
            g.currentActivityPage = targetPage;
        }

        if (isChangeActive)
        {
            this.graphic.gameObject.SetActive(isOn);
            this.targetGraphic.gameObject.SetActive(!isOn);
        }
    }
}
