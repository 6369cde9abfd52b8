// Stand-in for the host game: its mod API, log, sounds and string helpers, and the host's own part,
// which loads the mods as the game does, builds the crafting screen from stubs/xui.xml with the
// mods' layout patches, and turns typed commands into the player's clicks, hovers and mouse buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using InControl;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod { }

public static class Log
{
    public static void Out(string _text) => Console.WriteLine(_text);
}

public static class StringExtensions
{
    public static bool EqualsCaseInsensitive(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}

namespace Audio
{
    public static class Manager
    {
        /// <summary>
        /// This prints the clip's name where the game's audio manager would play it, so the sound
        /// shows up in the output the tests read.
        /// </summary>
        public static void PlayXUiSound(UnityEngine.AudioClip _clip) => Console.WriteLine("sound: " + _clip.name);

        public static void PlayInsidePlayerHead(string _name) => Console.WriteLine("sound: " + _name);
    }
}

public class Game
{
    private static readonly List<XElement> layoutPatches = new List<XElement>();
    private static readonly string here = AppDomain.CurrentDomain.BaseDirectory;

    public readonly XUi xui = new XUi();
    public readonly XUiController group;
    public readonly XUiC_RecipeList list;
    public readonly XUiC_CraftingInfoWindow window;
    private XUiController hovered;

    /// <summary>Arguments: the mods folder, then optionally a recipes file.</summary>
    public static void Main(string[] args)
    {
        LoadMods(args[0]);
        XUiM_Recipes.Load(args.Length > 1 ? args[1] : Path.Combine(here, "recipes.xml"));
        var game = new Game();
        Console.Write(game.Screen());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                game.Command(line);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            Console.Write(game.Screen());
        }
    }

    /// <summary>Each folder with a ModInfo.xml is a mod: its dlls' IModApi classes get InitMod, and
    /// its Config/XUi files patch the layout.</summary>
    public static void LoadMods(string modsFolder)
    {
        foreach (string folder in Directory.GetDirectories(modsFolder).Where(f => File.Exists(Path.Combine(f, "ModInfo.xml"))))
        {
            foreach (string dll in Directory.GetFiles(folder, "*.dll"))
                foreach (Type type in Assembly.LoadFrom(dll).GetExportedTypes().Where(t => typeof(IModApi).IsAssignableFrom(t)))
                    ((IModApi)Activator.CreateInstance(type)).InitMod(new Mod());
            string config = Path.Combine(folder, "Config/XUi");
            if (Directory.Exists(config))
                foreach (string xml in Directory.GetFiles(config, "*.xml"))
                    layoutPatches.AddRange(XDocument.Load(xml).Root.Elements("append"));
        }
    }

    public Game()
    {
        XElement layout = XElement.Load(Path.Combine(here, "xui.xml"));
        foreach (XElement patch in layoutPatches)
            foreach (XElement target in layout.XPathSelectElements((string)patch.Attribute("xpath")).ToList())
                target.Add(patch.Elements());
        group = Build(layout.Element("window_group"), null, layout.Element("controls"));
        group.Init();
        group.IsOpen = true;
        xui.WindowGroups.Add(new XUiWindowGroup { Controller = group });
        list = group.GetChildByType<XUiC_RecipeList>();
        window = group.GetChildByType<XUiC_CraftingInfoWindow>();
        Frames();
    }

    // An element named after a control takes that control's controller and children.
    private XUiController Build(XElement element, XUiController parent, XElement controls)
    {
        XElement control = controls.Element(element.Name) ?? element;
        string name = (string)element.Attribute("controller") ?? (string)control.Attribute("controller");
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name ?? nameof(XUiController))).FirstOrDefault(t => t != null);
        var controller = (XUiController)Activator.CreateInstance(type ?? typeof(XUiController));
        controller.xui = xui;
        controller.parent = parent;
        controller.ViewComponent = element.Name == "sprite" ? new XUiV_Sprite() : new XUiView();
        controller.ViewComponent.ID = (string)element.Attribute("name");
        foreach (XElement child in control == element ? element.Elements() : control.Elements().Concat(element.Elements()))
            controller.children.Add(Build(child, controller, controls));
        return controller;
    }

    private void Frames()
    {
        // An engine calls Update once per frame, but this runs frames back to back until no
        // controller is dirty, so a command's effects have settled before the screen is printed.
        do
        {
            group.Update(0);
            // A button set by the mouse command counts as pressed for one frame only.
            PlayerAction.Held = null;
        } while (group.AnyDirty());
    }

    // What the mouse is over on ingredient n: the topmost control on that entry.
    public XUiController Ingredient(string n) => window.GetChildrenByType<XUiC_IngredientEntry>()[int.Parse(n) - 1].children.Last();

    public void Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "search":
                list.Search(arg ?? "");
                break;
            case "select":
                list.SelectedEntry = list.GetChildrenByType<XUiC_RecipeEntry>().First(e => e.Recipe?.GetName() == arg);
                break;
            case "hover":
                hovered?.Hovered(false);
                hovered = arg == null ? null : Ingredient(arg);
                hovered?.Hovered(true);
                break;
            case "click":
                Ingredient(arg).Pressed(-1);
                break;
            case "mouse":
                PlayerAction.Held = (Mouse)int.Parse(arg);
                break;
            default:
                throw new ArgumentException("commands: search TEXT, select NAME, hover [N], click N, mouse 4|5");
        }
        Frames();
    }

    public string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine("search: " + list.txtInput.Text);
        screen.AppendLine("recipes:" + string.Concat(list.GetChildrenByType<XUiC_RecipeEntry>().Where(e => e.Recipe != null)
            .Select(e => (e == list.SelectedEntry ? " *" : " ") + e.Recipe.GetName())));
        screen.AppendLine("shown: " + window.recipe?.GetName());
        XUiC_IngredientEntry[] entries = window.GetChildrenByType<XUiC_IngredientEntry>();
        for (int i = 0; i < entries.Length && entries[i].Ingredient != null; i++)
            screen.AppendLine($"  {i + 1} {entries[i].Ingredient.itemValue.ItemClass.Name} {(entries[i].GetChildById("background")?.ViewComponent as XUiV_Sprite)?.Color}");
        return screen.ToString();
    }
}
