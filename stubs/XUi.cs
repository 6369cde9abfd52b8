// Stand-in for the host game's UI and crafting screen: controllers built from the layout, their
// views, the recipe list, the crafting info window and the recipes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class XUi
{
    public List<XUiWindowGroup> WindowGroups = new List<XUiWindowGroup>();
    /// <summary>
    /// This is a fixed clip named ui_slider rather than a loaded asset.
    /// </summary>
    public AudioClip uiSliderSound = new AudioClip { name = "ui_slider" };

    /// <summary>
    /// This calls back at once with a new clip named after the path, cast to T, instead of loading
    /// an asset, so any T other than AudioClip fails the cast.
    /// </summary>
    public void LoadData<T>(string path, Action<T> callback) => callback((T)(object)new AudioClip { name = path });
}

public class XUiWindowGroup
{
    public XUiController Controller;
}

public class XUiView
{
    public string ID;
}

public class XUiV_Sprite : XUiView
{
    public Color32 Color;
}

public class XUiController
{
    public XUi xui;
    public XUiController parent;
    public List<XUiController> children = new List<XUiController>();
    public XUiView ViewComponent;
    public bool IsDirty, IsOpen;

    public virtual void Init() => children.ForEach(c => c.Init());

    public virtual void Update(float _dt) => children.ForEach(c => c.Update(_dt));

    protected virtual void OnHovered(bool _isOver) { }

    protected virtual void OnPressed(int _mouseButton) { }

    // The host's input reaches a controller through these.
    public void Hovered(bool isOver) => OnHovered(isOver);

    public void Pressed(int mouseButton) => OnPressed(mouseButton);

    public IEnumerable<XUiController> Descendants() => children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

    public bool AnyDirty() => IsDirty || children.Any(c => c.AnyDirty());

    public XUiController GetChildById(string id) => Descendants().FirstOrDefault(c => c.ViewComponent.ID == id);

    public T GetChildByType<T>() where T : XUiController => Descendants().OfType<T>().FirstOrDefault();

    public T[] GetChildrenByType<T>() where T : XUiController => Descendants().OfType<T>().ToArray();
}

public class XUiC_CraftingWindowGroup : XUiController { }

public class XUiC_TextInput : XUiController
{
    public string Text = "";
}

public class XUiC_RecipeEntry : XUiController
{
    public Recipe Recipe;
}

public class XUiC_RecipeList : XUiController
{
    public XUiC_TextInput txtInput;
    public List<Recipe> recipes;
    private XUiC_RecipeEntry selectedEntry;

    public XUiC_RecipeEntry SelectedEntry
    {
        get => selectedEntry;
        set
        {
            selectedEntry = value;
            parent.GetChildByType<XUiC_CraftingInfoWindow>().IsDirty = true;
        }
    }

    public override void Init()
    {
        base.Init();
        txtInput = GetChildByType<XUiC_TextInput>();
        GetRecipeData();
    }

    /// <summary>The player typing into the search box.</summary>
    public void Search(string text)
    {
        txtInput.Text = text;
        GetRecipeData();
    }

    // The mod's reverse patch rewrites this IL by instruction index: keep its shape.
    private void GetRecipeData()
    {
        if (txtInput == null) return;
        if (txtInput.Text == null) return;
        recipes = XUiM_Recipes.GetRecipes();
        XUiM_Recipes.FilterRecipesByName(txtInput.Text, ref recipes);
        IsDirty = true;
    }

    public override void Update(float _dt)
    {
        if (IsDirty)
        {
            XUiC_RecipeEntry[] entries = GetChildrenByType<XUiC_RecipeEntry>();
            for (int i = 0; i < entries.Length; i++)
                entries[i].Recipe = i < recipes.Count ? recipes[i] : null;
            IsDirty = false;
        }
        base.Update(_dt);
    }
}

public class XUiC_IngredientEntry : XUiController
{
    public ItemStack Ingredient;

    public override void Init() => base.Init();
}

public class XUiC_CraftingInfoWindow : XUiController
{
    public Recipe recipe;
    public XUiC_RecipeList recipeList;

    public override void Init()
    {
        base.Init();
        recipeList = parent.GetChildByType<XUiC_RecipeList>();
    }

    public override void Update(float _dt)
    {
        if (IsDirty)
        {
            recipe = recipeList.SelectedEntry?.Recipe;
            XUiC_IngredientEntry[] entries = GetChildrenByType<XUiC_IngredientEntry>();
            for (int i = 0; i < entries.Length; i++)
                entries[i].Ingredient = recipe != null && i < recipe.ingredients.Count ? recipe.ingredients[i] : null;
            IsDirty = false;
        }
        base.Update(_dt);
    }
}

public class ItemClass
{
    public string Name;
}

public class ItemValue
{
    public ItemClass ItemClass;
}

public class ItemStack
{
    public ItemValue itemValue;
}

public class Recipe
{
    public string name;
    public List<ItemStack> ingredients;

    public string GetName() => name;
}

public static class XUiM_Recipes
{
    public static List<Recipe> all = new List<Recipe>();

    /// <summary>Reads <c>&lt;recipes&gt;&lt;recipe name=""&gt;&lt;ingredient name=""/&gt;…</c>.</summary>
    public static void Load(string path) => all = XDocument.Load(path).Root.Elements("recipe").Select(r => new Recipe
    {
        name = (string)r.Attribute("name"),
        ingredients = r.Elements("ingredient").Select(i => new ItemStack
        {
            itemValue = new ItemValue { ItemClass = new ItemClass { Name = (string)i.Attribute("name") } }
        }).ToList()
    }).ToList();

    public static List<Recipe> GetRecipes() => new List<Recipe>(all);

    // Keeps partial matches, ignoring case.
    public static void FilterRecipesByName(string _name, ref List<Recipe> _recipes) =>
        _recipes.RemoveAll(r => r.GetName().IndexOf(_name, StringComparison.OrdinalIgnoreCase) < 0);
}
