/*
 * Provides a callable copy of the recipe list's GetRecipeData, rewritten so a static string can be
 * fed into it, and links each ingredient entry to its overlay child after Init. Callers set
 * textDispatch, call GetRecipeData, then reset textDispatch to empty.
 */
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Reflection.Emit;

public class ActiveIngredients
{
    public static string textDispatch = "";
    
    [HarmonyPatch]
    public class Patches__GetRecipeData
    {
        [HarmonyPatch(typeof(XUiC_RecipeList), "GetRecipeData")]
        [HarmonyReversePatch]
        public static void GetRecipeData(XUiC_RecipeList instance)
        {
            static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
            {
                List<CodeInstruction> codes = new List<CodeInstruction>(instructions);
                
                FieldInfo textDispatch = typeof(ActiveIngredients).GetField("textDispatch", BindingFlags.Public | BindingFlags.Static);
                // Drops the first nine instructions, then three more starting at index 3, and
                // loads textDispatch at that index, so the value it holds is used where the
                // removed instructions sat.
                codes.RemoveRange(0, 9);
                codes.RemoveRange(3, 3);
                codes.Insert(3, new CodeInstruction(OpCodes.Ldsfld, textDispatch));
                
                return codes;
            }
            Transpiler(null);
        }
    }

    /*
     * This patch is to ensure that, when an ingredient entry's init has been called, there is an overlay with it registered
     */
    [HarmonyPatch(typeof(XUiC_IngredientEntry))]
    [HarmonyPatch("Init")]
    public class ActiveIngredients_XUiC_IngredientEntry_Init
    {
        static void Postfix(XUiC_IngredientEntry __instance)
        {
            var overlay = (XUiC_IngredientEntryOverlay)__instance.GetChildById("activeIngredientOverlay");
            if (overlay != null)
                overlay.ingredientEntry = __instance;
        }
    }
}
