/*
 * Logs the mod's load and applies every Harmony patch declared in this assembly when InitMod runs.
 */
using HarmonyLib;
using System.Reflection;

public class ActiveIngredientsInit : IModApi
{
    public void InitMod(Mod _modInstance)
    {
        Log.Out(" Loading Patch: " + GetType().ToString());
        new Harmony("ActiveIngredients").PatchAll(Assembly.GetExecutingAssembly());
    }
}
