using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test builds the crafting screen as the stand-in game does, the mod loaded once from the
// built mods folder, and drives it with the player's typed commands on the sample recipes.
public class ActiveIngredientsTests
{
    private static readonly StringWriter output = new StringWriter();
    private static readonly string loadLog;
    /// <summary>
    /// xUnit builds a new instance per test, so each test starts from a freshly built screen with
    /// nothing selected, while the mods and recipes loaded in the static constructor are shared.
    /// </summary>
    private readonly Game game = new Game();

    static ActiveIngredientsTests()
    {
        Console.SetOut(output);
        string here = AppDomain.CurrentDomain.BaseDirectory;
        // The path is relative to the test output directory and reaches four folders up, so the
        // built mod folder must be there before the tests run.
        Game.LoadMods(Path.Combine(here, "../../../../Mods"));
        XUiM_Recipes.Load(Path.Combine(here, "recipes.xml"));
        loadLog = output.ToString();
    }

    // Runs the commands and returns what they printed.
    private string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands)
            game.Command(command);
        return output.ToString();
    }

    private Color32 Background(int n) => ((XUiV_Sprite)game.Ingredient(n.ToString()).GetChildById("background").ViewComponent).Color;

    private string Shown => game.window.recipe.GetName();

    private string[] Listed => game.list.GetChildrenByType<XUiC_RecipeEntry>().Where(e => e.Recipe != null).Select(e => e.Recipe.GetName()).ToArray();

    [Fact]
    public void LoadingTheModGivesEachCraftingWindowItsHistory()
    {
        Assert.Contains(" Loading Patch: ActiveIngredientsInit", loadLog);
        Assert.Empty(ActiveIngredients__CraftingHistoryManager.Histories[game.window]);
    }

    [Fact]
    public void EachIngredientEntryGetsItsOverlay()
    {
        foreach (XUiC_IngredientEntry entry in game.window.GetChildrenByType<XUiC_IngredientEntry>())
        {
            var overlay = (XUiC_IngredientEntryOverlay)entry.GetChildById("activeIngredientOverlay");
            Assert.Same(entry, overlay.ingredientEntry);
            Assert.NotNull(overlay.background);
        }
        Assert.Equal("Sounds/Crafting/craft_click_recipe", XUiC_IngredientEntryOverlay.ClickSound.name);
    }

    [Fact]
    public void HoverHighlightsOnlyWhatARecipeMakesExactly()
    {
        Run("select nail");
        // An ingredient that no recipe makes plays no sound and keeps the unhovered colour.
        Assert.Equal("", Run("hover 1"));
        Assert.Equal(XUiC_IngredientEntryOverlay.NotHoveredColour, Background(1));

        Run("select woodFrame");
        Assert.Contains("sound: ui_slider", Run("hover 1"));
        Assert.Equal(XUiC_IngredientEntryOverlay.HoveredColour, Background(1));
        Run("hover");
        Assert.Equal(XUiC_IngredientEntryOverlay.NotHoveredColour, Background(1));
    }

    [Fact]
    public void RecipeChangeResetsOverlaysAndRedoesTheirLookup()
    {
        Run("select woodFrame", "hover 1", "select wood");
        Assert.Equal(XUiC_IngredientEntryOverlay.NotHoveredColour, Background(1));
        Assert.Equal("", Run("hover 1"));
    }

    [Fact]
    public void ClickShowsTheRecipeThatMakesTheIngredient()
    {
        Run("search wood", "select woodFrame");
        Assert.Contains("sound: Sounds/Crafting/craft_click_recipe", Run("click 1"));
        Assert.Equal("plank", Shown);
        Assert.Equal(new[] { "plank" }, Listed);
        Assert.Equal("wood", game.list.txtInput.Text);
        Assert.Equal("", ActiveIngredients.textDispatch);

        Run("click 1");
        Assert.Equal("wood", Shown);
    }

    [Fact]
    public void ClickIgnoresOtherButtonsAndWhatNothingMakes()
    {
        Run("select nail", "click 1");
        Assert.Equal("nail", Shown);

        Run("select woodFrame");
        output.GetStringBuilder().Clear();
        // This calls Pressed directly with button 0, because the click command always passes -1.
        // Nothing may print, and the window must stay clean.
        game.Ingredient("1").Pressed(0);
        Assert.Equal("", output.ToString());
        Assert.False(game.window.IsDirty);
    }

    [Fact]
    public void HistoryKeepsTheLastTenAndSkipsBackSteps()
    {
        string[] names = { "wood", "woodFrame", "plank", "nail", "ironBar" };
        for (int i = 0; i < 12; i++)
            Run("select " + names[i % 5]);
        var history = ActiveIngredients__CraftingHistoryManager.Histories[game.window];
        // Twelve selections run from index 0 to 11. The current one (index 11, woodFrame) is not
        // recorded, and the cap of ten drops index 0. The history therefore holds names[1] through
        // names[10 % 5].
        Assert.Equal(Enumerable.Range(1, 10).Select(i => names[i % 5]), history.Select(r => r.GetName()));

        Run("mouse 4");
        // Button 4 steps back to the last recorded entry, names[10 % 5] or wood, and removes it,
        // leaving 9.
        Assert.Equal("wood", Shown);
        Assert.Equal(9, history.Count);
    }

    [Fact]
    public void BackSelectsTheRecipeWhereListed()
    {
        // Back from woodFrame returns to wood, which the "wood" search still lists, so its entry
        // is selected and the search text is left alone.
        Run("search wood", "select wood", "select woodFrame", "mouse 5");
        Assert.Equal("wood", game.list.SelectedEntry.Recipe.GetName());
        Assert.Equal("wood", Shown);
        Assert.Equal("wood", game.list.txtInput.Text);
    }

    [Fact]
    public void BackFiltersByNameWhereNotListed()
    {
        Run("select wood", "search nail", "select nail", "mouse 4");
        Assert.Equal("wood", Shown);
        // Wood is not listed under the "nail" search, so back empties the search box and filters
        // the list by the name wood, which also matches woodFrame.
        Assert.Equal(new[] { "woodFrame", "wood" }, Listed);
        Assert.Equal("", game.list.txtInput.Text);
    }

    [Fact]
    public void BackWithNothingRecordedIsDenied()
    {
        // With an empty history, back plays the denied sound.
        Assert.Contains("sound: ui_denied", Run("mouse 4"));
    }
}
