/*
 * Drives the game from a console. Main applies the command-line options, registers the scenes and
 * loads the first one. It then loops forever: one engine frame, a 15 ms sleep, and at most one
 * queued command. A background thread feeds standard-input lines into a BlockingCollection, so the
 * loop never waits on input. The call command goes through Call, which finds a component by type
 * name and then either fires a UnityEvent field or invokes a matching method. Convert turns each
 * word into its parameter type, and Callback, Print and Describe supply delegate arguments.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game: registers the scenes, runs the frames in real time and reads
/// commands on standard input in place of the touch screen.
/// Usage: Host [--content-url URL] [--data FOLDER]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Options are read in pairs. A trailing option with no value is ignored, and an unknown
        // option is skipped together with the word after it: --data out --x y keeps only the data
        // folder.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--content-url") Scenes.contentUrl = args[i + 1];
            else if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
        }
        // The options are applied before Register and LoadScene so that the scene builders see
        // them; for example, BuildScreens copies Scenes.contentUrl.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);

        var commands = new BlockingCollection<string>();
        // Reading stdin on its own background thread keeps frames running while no input arrives,
        // and the thread does not keep the process alive once Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // End of input queues a quit, so the loop ends when the input stream closes.
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        while (true)
        {
            Engine.Frame();
            Thread.Sleep(15);
            // TryTake does not block, so an empty queue just moves on to the next frame.
            if (!commands.TryTake(out string command)) continue;
            // Splits on whitespace but keeps each double-quoted run whole, without the quotes:
            // call A B.C "two words" gives call, A, B.C and two words.
            string[] words = System.Text.RegularExpressions.Regex.Matches(command, "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (words.Length == 0) continue;
            try
            {
                switch (words[0])
                {
                    case "quit":
                        Engine.Pause(true);
                        return 0;
                    case "tap":
                        Input.Touch(new Vector3(Screen.width / 2f, Screen.height / 2f));
                        break;
                    case "wait":
                        // Parsed with the invariant culture so that 0.5 means half a second on any
                        // locale. A missing or bad number throws and is reported by the catch
                        // below.
                        DateTime until = DateTime.Now.AddSeconds(double.Parse(words[1], CultureInfo.InvariantCulture));
                        // Frames keep running during the wait, but commands that arrive meanwhile
                        // stay queued until it ends.
                        while (DateTime.Now < until)
                        {
                            Engine.Frame();
                            Thread.Sleep(15);
                        }
                        break;
                    case "show":
                        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                            Console.WriteLine("> " + PathOf(text.transform) + ": " + text.text);
                        break;
                    case "call":
                        Call(words[1], words[2], words.Skip(3).ToArray());
                        break;
                    default:
                        Console.WriteLine("commands: tap | call <object> <Component>.<Method> [args] | wait <seconds> | show | quit");
                        break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown by the invoked method in an outer one, so
                // the inner message is shown when there is one.
                Console.WriteLine("command failed: " + (e.InnerException ?? e).Message);
            }
        }
    }

    /// <summary>
    /// Recurses to the parent first, giving a path such as SDKs/AdsRewarded.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

    /// <summary>What a scene's button, toggle or slider event calls: a method of a component of the named object,
    /// or a button's own event (call RightButton Button.onClick). A generic method names its type (Save<UserData>);
    /// an object argument is a static member (GameUIManager.UserData).</summary>
    static void Call(string objectName, string target, string[] args)
    {
        GameObject go = Scenes.Find(objectName) ?? throw new ArgumentException("no object " + objectName);
        // Splitting on '.', '<' and '>' turns GameUIManager.Save<UserData> into GameUIManager,
        // Save, UserData and an empty last part. parts[2] is read only for a generic method.
        string[] parts = target.Split('.', '<', '>');
        // The component is matched by its short type name, and the first match wins.
        Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0])
            ?? throw new ArgumentException("no " + parts[0] + " on " + objectName);
        // A public field of that name holding a UnityEvent is invoked directly, and any remaining
        // words are ignored.
        object handler = component.GetType().GetField(parts[1])?.GetValue(component);
        if (handler is UnityEngine.Events.UnityEvent uiEvent)
        {
            uiEvent.Invoke();
            return;
        }
        // Takes the first method of that name, public or not, whose required parameter count is at
        // most the word count and whose total parameter count is at least it. With three words,
        // M(a, b, c = 0) fits but M(a) does not.
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no " + target + " taking " + args.Length + " arguments");
        if (method.IsGenericMethodDefinition) method = method.MakeGenericMethod(GameType(parts[2]));
        ParameterInfo[] parameters = method.GetParameters();
        // Words fill the parameters in order, and parameters past the last word take their
        // declared defaults.
        object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = method.Invoke(method.IsStatic ? null : component, values);
        // A returned IEnumerator is started as a coroutine on the component rather than printed.
        // Any other non-void result is printed.
        if (result is IEnumerator routine && component is MonoBehaviour mb) mb.StartCoroutine(routine);
        else if (method.ReturnType != typeof(void)) Console.WriteLine("> " + result);
    }

    /// <summary>
    /// The checks run in this order so that a delegate parameter always becomes a printing
    /// callback, whatever its word says. Anything not matched here, such as 3 for an int, falls
    /// through to ChangeType with the invariant culture.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (typeof(Delegate).IsAssignableFrom(type)) return Callback(type);
        // The word is a WAV file path, and the clip is named after the file name without its
        // extension.
        if (type == typeof(AudioClip)) return AudioClip.FromWav(System.IO.Path.GetFileNameWithoutExtension(value), System.IO.File.ReadAllBytes(value));
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type == typeof(string)) return value;
        if (type == typeof(object))
        {
            string[] member = value.Split('.');
            // Written as Type.Member. It resolves to a static field, or to a static property when
            // no field has that name.
            return GameType(member[0]).GetField(member[1])?.GetValue(null) ?? GameType(member[0]).GetProperty(member[1]).GetValue(null);
        }
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Searches the assembly holding GameUIManager, so a type inside a namespace needs its full
    /// name.
    /// </summary>
    static Type GameType(string name) => typeof(GameUIManager).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);

    /// <summary>A callback argument (written as -) that prints what it is given.</summary>
    static Delegate Callback(Type type)
    {
        // Builds one expression parameter per parameter of the delegate's Invoke method, boxes
        // them into an object array, and compiles a lambda that passes the array to Print. An
        // Action<bool, int> called with true and 3 prints > callback: True 3.
        var ps = type.GetMethod("Invoke").GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
        var args = System.Linq.Expressions.Expression.NewArrayInit(typeof(object), ps.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
        var print = System.Linq.Expressions.Expression.Call(typeof(Program).GetMethod(nameof(Print), BindingFlags.Static | BindingFlags.NonPublic), args);
        return System.Linq.Expressions.Expression.Lambda(type, print, ps).Compile();
    }

    static void Print(object[] args) => Console.WriteLine("> callback: " + string.Join(" ", args.Select(Describe)));

    /// <summary>
    /// Strings are tested before IEnumerable because a string is itself enumerable. Null prints as
    /// empty, collections print as [a, b] recursively, and other objects print as {name=value ...}
    /// over their public fields.
    /// </summary>
    static string Describe(object a) =>
        a is string || a == null || a.GetType().IsPrimitive ? "" + a
        : a is IEnumerable e ? "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]"
        : "{" + string.Join(" ", a.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(a))) + "}";
}
