/*
 * Settings for requesting native ads: unit id, category, image caching and the templates the
 * layout accepts.
 */
using UnityEngine;

public enum MTGAdTemplateType
{
    /// <summary>
    /// Values are explicit, so no member has 0 or 1 and a default value matches no template.
    /// </summary>
    MTGAD_TEMPLATE_BIG_IMAGE = 2,   //large image 1200*627
    MTGAD_TEMPLATE_ONLY_ICON = 3    //600*600
}

[System.Serializable]
public struct MTGTemplate
{
    public MTGAdTemplateType templateType;
    public int               adsNum;
}

[System.Serializable]
public enum MTGAdCategory
{
    /// <summary>
    /// Being 0, this is the category that a default-initialized info struct gets.
    /// </summary>
    MTGAD_CATEGORY_ALL = 0, 
    MTGAD_CATEGORY_GAME,    
    MTGAD_CATEGORY_APP, 
}

public struct MTGNativeInfo
{
    public string       adUnitId;
    public string       fb_placement_id;
    public bool         autoCacheImage;
    public MTGAdCategory adCategory;
    /// <summary>
    /// Stays null unless assigned, since the struct does not allocate it.
    /// </summary>
    public MTGTemplate[] supportedTemplate;
}
