/*
 * Holds the tab and page last selected, which Tab writes on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabGroup : ToggleGroup
{
    [HideInInspector]
    public GameObject currentActivityPage;

    [HideInInspector]
    public Tab currentSelectTab;
}
