/*
 * Overlay on an ingredient entry that, when the ingredient can itself be crafted, highlights on
 * hover and, on click, jumps the open crafting window's recipe list to that ingredient's recipe.
 * Whether a recipe exists is computed lazily on the first hover or press and cached until the
 * crafting window's Update postfix clears _lazyLoaded. The jump routes the name through
 * UpdateRecipeList, which runs the reverse-patched GetRecipeData with textDispatch set.
 */
using Audio;
using System.Collections.Generic;
using UnityEngine;

public class XUiC_IngredientEntryOverlay : XUiController
{
    public static Color32 NotHoveredColour = new Color32(0, 0, 0, 0);
    public static Color32 HoveredColour = new Color32(255, 255, 255, 64);
    
    public XUiC_IngredientEntry ingredientEntry;
    public bool _lazyLoaded = false;
    public XUiV_Sprite background;

    public static AudioClip ClickSound;

    private bool hasRecipes;

    /// <summary>
    /// Always returns true; its purpose is the side effect of computing hasRecipes once per reset.
    /// Recipes are filtered by name and then trimmed to exact name matches, so an ingredient counts
    /// only when a recipe with exactly its item class name exists.
    /// </summary>
    private bool LazyLoaded
    {
        get
        {
            if (!_lazyLoaded)
            {
                hasRecipes = false;
                if (ingredientEntry != null && ingredientEntry.Ingredient != null)
                {
                    List<Recipe> recipes = XUiM_Recipes.GetRecipes();
                    if (recipes != null && recipes.Count > 0)
                    {
                        string ingredientName = ingredientEntry.Ingredient.itemValue.ItemClass.Name;
                        XUiM_Recipes.FilterRecipesByName(ingredientName, ref recipes);
                        recipes.RemoveAll(x => x.GetName() != ingredientName);
                        hasRecipes = recipes.Count > 0;
                    }
                }
                _lazyLoaded = true;
            }

            return _lazyLoaded;
        }
    }

    protected override void OnHovered(bool _isOver)
    {
        if (LazyLoaded && hasRecipes && background != null)
        {
            if (_isOver)
            {
                Manager.PlayXUiSound(xui.uiSliderSound);
                background.Color = HoveredColour;
            }
            else
            {
                background.Color = NotHoveredColour;
            }
        }
    }
    
    protected override void OnPressed(int _mouseButton)
    {
        // Ignores presses until hasRecipes is true, and for any button value other than -1.
        if (!LazyLoaded || !hasRecipes || _mouseButton != -1)
            return;

        // Find current recipe list 
        List<XUiWindowGroup> groups = xui.WindowGroups.FindAll(x => x.Controller is XUiC_CraftingWindowGroup);
        if (groups != null && groups.Count > 0)
        {
            XUiWindowGroup xUiWindowGroup = groups.Find(x => x.Controller.IsOpen);
            if (xUiWindowGroup != null)
            {
                XUiC_CraftingWindowGroup windowGroup = (XUiC_CraftingWindowGroup)xUiWindowGroup.Controller;
                if (windowGroup != null)
                {
                    Manager.PlayXUiSound(ClickSound);
                    XUiC_RecipeList list = windowGroup.GetChildByType<XUiC_RecipeList>();
                    if (list != null)
                    {
                        UpdateRecipeList(list, ingredientEntry.Ingredient.itemValue.ItemClass.Name);
                        list.Update(0);
                        // Picks the entry whose recipe name equals the ingredient's item class
                        // name; Array.Find yields null when none matches.
                        list.SelectedEntry = System.Array.Find(list.GetChildrenByType<XUiC_RecipeEntry>(), x => x.Recipe?.GetName() == ingredientEntry.Ingredient.itemValue.ItemClass.Name);
                    }
                }
            }
        }
        
        base.OnPressed(_mouseButton);
    }

    public static void UpdateRecipeList(XUiC_RecipeList rlist, string search)
    {
        ActiveIngredients.textDispatch = search;
        
        ActiveIngredients.Patches__GetRecipeData.GetRecipeData(rlist);
        
        // Reset to empty right after the call so the search value does not linger for the next
        // caller.
        ActiveIngredients.textDispatch = "";
    }

    public override void Init()
    {
        base.Init();
        background = children.Find(c => c.ViewComponent.ID.EqualsCaseInsensitive("background")).ViewComponent as XUiV_Sprite;
        // The sound is loaded once and shared statically by all overlays.
        if (ClickSound == null)
            xui.LoadData<AudioClip>("Sounds/Crafting/craft_click_recipe", o => ClickSound = o);
    }
}
