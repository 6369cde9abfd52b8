/*
 * Keeps a short history of recipes viewed in each crafting info window and lets a bound mouse
 * button step back through it. The Init postfix runs the one-time input setup and gives each
 * window an empty list. The Update prefix notes the recipe shown before a dirty update, and the
 * postfix pushes that recipe when the one shown afterwards differs. Pressing back pops the newest
 * entry, selects it in the recipe list, and sets DoNotAddNext so the resulting change is not
 * pushed again.
 */
using System.Collections.Generic;
using Audio;
using HarmonyLib;
using InControl;
using UnityEngine;

public class ActiveIngredients__CraftingHistoryManager
{
    /// <summary>
    /// Example: with ten entries, adding one makes eleven, and RemoveAt(0) drops the oldest to
    /// return to ten.
    /// </summary>
    public const int MaxHistorySize = 10;
    
    /// <summary>
    /// One history per window, newest recipe last; Update indexes it directly, so a window that
    /// never went through the Init postfix makes the indexer throw.
    /// </summary>
    public static Dictionary<XUiC_CraftingInfoWindow, List<Recipe>> Histories = new Dictionary<XUiC_CraftingInfoWindow, List<Recipe>>();

    public static ActiveIngredients_PlayerActions actions;
    /// <summary>
    /// Set after a back step; the next recorded recipe change clears it instead of adding to
    /// history.
    /// </summary>
    public static bool DoNotAddNext = false;

    private static bool initialised = false;
    
    /// <summary>
    /// Guarded by initialised so the action set and its bindings are created once, even though
    /// every window's Init calls this.
    /// </summary>
    public static void Initialise()
    {
        if (initialised)
            return;

        actions = new ActiveIngredients_PlayerActions();
        actions.CraftingHistoryBack.AddDefaultBinding(Mouse.Button4);
        actions.CraftingHistoryBack.AddDefaultBinding(Mouse.Button5);

        initialised = true;
    }

    public class ActiveIngredients_PlayerActions : PlayerActionSet
    {
        public PlayerAction CraftingHistoryBack;

        public ActiveIngredients_PlayerActions()
        {
            CraftingHistoryBack = CreatePlayerAction("ActiveIngredients_CraftingHistoryBack");
        }
    }
}

[HarmonyPatch]
public class ActiveIngredients__XUiC_CraftingInfoWindow__Init
{
    [HarmonyPatch(typeof(XUiC_CraftingInfoWindow), "Init")]
    public static void Postfix(XUiC_CraftingInfoWindow __instance)
    {
        ActiveIngredients__CraftingHistoryManager.Initialise();
        if (!ActiveIngredients__CraftingHistoryManager.Histories.ContainsKey(__instance))
        {
            ActiveIngredients__CraftingHistoryManager.Histories.Add(__instance, new List<Recipe>());
        }
    }
}

[HarmonyPatch]
[HarmonyPatch(typeof(XUiC_CraftingInfoWindow), "Update", new System.Type[] { typeof(float) })]
public class ActiveIngredients__XUiC_CraftingInfoWindow__Update
{
    // Static, so it is shared by all windows; the postfix clears it at the end of each call.
    private static Recipe recipeBeforeUpdate;
    
    // Records the recipe only when the window is dirty, and __state tells the postfix that a
    // comparison is due.
    public static void Prefix(XUiC_CraftingInfoWindow __instance, ref bool __state, Recipe ___recipe)
    {
        if (__instance.IsDirty)
        {
            __state = true;
            recipeBeforeUpdate = ___recipe;
        }
    }

    public static void Postfix(XUiC_CraftingInfoWindow __instance, ref bool __state, Recipe ___recipe, XUiC_RecipeList ___recipeList)
    {
        // Compares by reference; a change from no recipe is never recorded because
        // recipeBeforeUpdate must be non-null.
        if (__state && recipeBeforeUpdate != null && ! ReferenceEquals(recipeBeforeUpdate, ___recipe))
        {
            // Reset all overlays since we've just changed recipe
            __instance.GetChildrenByType<XUiC_IngredientEntryOverlay>().Do(x =>
            {
                x._lazyLoaded = false;
                x.background.Color = XUiC_IngredientEntryOverlay.NotHoveredColour;
            });
            
            if (!ActiveIngredients__CraftingHistoryManager.DoNotAddNext)
            {
                List<Recipe> history = ActiveIngredients__CraftingHistoryManager.Histories[__instance];
                if (history != null)
                {
                    history.Add(recipeBeforeUpdate);
                    if (history.Count > ActiveIngredients__CraftingHistoryManager.MaxHistorySize)
                    {
                        // This is O(n), which may not be ideal, but the number of elements will always be quite small at 10
                        history.RemoveAt(0);
                    }
                }
            }
            else
            {
                ActiveIngredients__CraftingHistoryManager.DoNotAddNext = false;
            }
        }

        if (ActiveIngredients__CraftingHistoryManager.actions.CraftingHistoryBack.WasPressed)
        {
            List<Recipe> history = ActiveIngredients__CraftingHistoryManager.Histories[__instance];
            if (history != null && history.Count > 0)
            {
                // Popping the newest entry lets repeated presses walk further back.
                Recipe recipe = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                
                XUiC_RecipeEntry[] children = ___recipeList.GetChildrenByType<XUiC_RecipeEntry>();
                
                // Is the recipe type a currently accessible recipe
                bool found = false;
                for (int i = 0; i < children.Length && !found; i += 1)
                {
                    var entry = children[i];
                    if (ReferenceEquals(entry.Recipe, recipe))
                    {
                        ___recipeList.SelectedEntry = entry;
                        found = true;
                    }
                }

                // Is not?  Force a recipe update with the target recipe, in the hopes it is filtered back in
                if (!found)
                {
                    // Filters the list by the recipe's name, then selects the entry that now holds
                    // that recipe. The search box is cleared afterwards so the forced filter is not
                    // left visible.
                    XUiC_IngredientEntryOverlay.UpdateRecipeList(___recipeList, recipe.GetName());
                    // Update(0) runs so the forced filter reaches the list before an entry is
                    // selected.
                    ___recipeList.Update(0);
                    ___recipeList.SelectedEntry = System.Array.Find(children, x => ReferenceEquals(x.Recipe, recipe));
                    Traverse.Create(___recipeList).Field("txtInput").GetValue<XUiC_TextInput>().Text = "";
                }
                
                Audio.Manager.PlayXUiSound(XUiC_IngredientEntryOverlay.ClickSound);
                ActiveIngredients__CraftingHistoryManager.DoNotAddNext = true;
            }
            else
            {
                Manager.PlayInsidePlayerHead("ui_denied");
            }       
        }
        
        // Cleared on every call so a stale recipe or flag cannot carry into another update.
        __state = false;
        recipeBeforeUpdate = null;
    }
}
