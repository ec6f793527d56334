/*
 * Builds a runtime debug window out of reflection. A scan walks every MonoBehaviour, inactive ones
 * included, up its class chain and records each member that carries one of the three cheat
 * attributes as an Entry. OnGUI groups the entries by component and skips destroyed or
 * uninitialized components. For each remaining component it writes a title line, then lets each
 * entry draw at a Cursor that moves down the screen. The entries are a snapshot, so components
 * created after Start appear only after FindCheatableComponents runs again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ZALVETIA.Essentials.CheatGui
{
    /// <summary>
    /// The debug window. <see cref="FindCheatableComponents"/> collects the fields and properties marked
    /// <see cref="CheatGuiDisplayableAttribute"/>, the methods marked <see cref="CheatGuiInvokableAttribute"/>
    /// and the drawers marked <see cref="CheatGuiCustomContentAttribute"/> of the live components;
    /// OnGUI shows them, one block per component: values (editable when interactable), a button per
    /// method, and the drawers' own content. In a release build only the entries marked includeInBuild
    /// are shown.
    /// </summary>
    public class CheatGui : SingletonMonoBehaviour<CheatGui>
    {
        /// <summary>
        /// Row heights shared by every window: buttons use buttonHeight; titles and value rows use
        /// lineHeight.
        /// </summary>
        public static float buttonHeight = 30;
        public static float lineHeight = 20;

        /// <summary>
        /// DeclaredOnly together with the BaseType walk lists each member once, at its declaring
        /// class; that walk also reaches private members of base classes.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        [SerializeField] private bool visible = true;
        [SerializeField] private float width = 400;

        private readonly List<Entry> entries = new List<Entry>();

        /// <summary>
        /// One attributed member of one component
        /// </summary>
        private class Entry
        {
            public MonoBehaviour component;
            public MemberInfo member;
            public Attribute attribute;
        }

        /// <summary>
        /// Shows or hides the window
        /// </summary>
        public bool Visible
        {
            get => visible;
            set => visible = value;
        }

        private void Start()
        {
            FindCheatableComponents();
        }

        /// <summary>
        /// Collects the attributed members of all live components, again from scratch.
        /// </summary>
        public void FindCheatableComponents()
        {
            entries.Clear();
            foreach (var component in FindObjectsOfType<MonoBehaviour>(true))
            {
                // Stops at MonoBehaviour, so Unity's own members are never scanned.
                for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var member in type.GetMembers(Members))
                    {
                        // Only the first matching attribute counts, so a member with two of them
                        // yields a single entry.
                        var attribute = member.GetCustomAttributes(true).OfType<Attribute>().FirstOrDefault(a =>
                            a is CheatGuiDisplayableAttribute || a is CheatGuiInvokableAttribute || a is CheatGuiCustomContentAttribute);
                        // The filter runs at scan time, so a later change of DebugBuild needs a
                        // rescan.
                        if (attribute != null && IsShown(attribute))
                            entries.Add(new Entry { component = component, member = member, attribute = attribute });
                    }
                }
            }
        }

        private static bool IsShown(Attribute attribute)
        {
            // DebugBuild is false when no Config_Essentials instance exists.
            // CheatGuiCustomContentAttribute has no includeInBuild, so custom drawers appear only
            // in debug builds.
            if (Config_Essentials.DebugBuild)
                return true;
            return (attribute as CheatGuiDisplayableAttribute)?.includeInBuild == true
                   || (attribute as CheatGuiInvokableAttribute)?.includeInBuild == true;
        }

        private void OnGUI()
        {
            if (!visible)
                return;

            // Each frame starts again at (10, 10); Allocate moves this local copy down.
            var cursor = new Cursor(10, 10, width);
            // The null check uses Unity's overloaded equality, which drops destroyed components.
            // GroupBy keeps the order in which components were first found.
            foreach (var group in entries.Where(e => e.component != null && IsReady(e.component)).GroupBy(e => e.component))
            {
                GUI.Label(cursor.Allocate(lineHeight), Title(group.Key));
                foreach (var entry in group)
                    cursor = Draw(entry, cursor);
            }
        }

        /// <summary>
        /// A component of the staged start-up is shown once it is initialized.
        /// </summary>
        private static bool IsReady(MonoBehaviour component) => !(component is IInitializingBehaviour behaviour) || behaviour.IsInitialized();

        private static string Title(MonoBehaviour component)
        {
            var title = component.GetType().Name + " (" + component.name + ")";
            if (component.GetType().IsDefined(typeof(CheatGuiExtendedComponentTitleAttribute), true))
                title += " " + component;
            return title;
        }

        private static Cursor Draw(Entry entry, Cursor cursor)
        {
            // Static members are read and invoked with a null target.
            var target = IsStatic(entry.member) ? null : entry.component;
            switch (entry.attribute)
            {
                case CheatGuiInvokableAttribute _:
                    // Allocate moves this parameter copy, which is returned so the next entry
                    // lands below the button.
                    if (GUI.Button(cursor.Allocate(buttonHeight), entry.member.Name))
                        ((MethodInfo)entry.member).Invoke(target, null);
                    return cursor;

                case CheatGuiCustomContentAttribute _:
                    var method = (MethodInfo)entry.member;
                    // Two-parameter drawers always get isRenderPass = true here. Whatever cursor
                    // the drawer returns becomes the position of the next entry.
                    var arguments = method.GetParameters().Length == 2 ? new object[] { cursor, true } : new object[] { cursor };
                    return (Cursor)method.Invoke(target, arguments);

                default:
                    DrawValue(entry, target, ((CheatGuiDisplayableAttribute)entry.attribute).isInteractable, cursor.Allocate(lineHeight));
                    return cursor;
            }
        }

        /// <summary>
        /// Draws "name: value"; an interactable bool becomes a toggle, an interactable number or
        /// string a text field whose parsed input is written back.
        /// </summary>
        private static void DrawValue(Entry entry, object target, bool isInteractable, Rect rect)
        {
            var field = entry.member as FieldInfo;
            var property = entry.member as PropertyInfo;
            // An entry that is not a method must be a field or a property, which are the only
            // targets CheatGuiDisplayableAttribute allows.
            var type = field?.FieldType ?? property.PropertyType;
            var value = field != null ? field.GetValue(target) : property.GetValue(target);
            // A property without a setter falls through to the plain label even when marked
            // interactable.
            var canWrite = isInteractable && (field != null || property.SetMethod != null);

            if (canWrite && type == typeof(bool))
            {
                var newValue = GUI.Toggle(rect, (bool)value, entry.member.Name);
                if (newValue != (bool)value)
                    SetValue(field, property, target, newValue);
                return;
            }
            if (canWrite && (type == typeof(string) || type.IsPrimitive))
            {
                // The row splits in halves: with width 400, the name label takes x..x+200 and the
                // text field starts at x+200.
                rect.width /= 2;
                GUI.Label(rect, entry.member.Name + ": ");
                rect.x += rect.width;
                var text = GUI.TextField(rect, Convert.ToString(value, CultureInfo.InvariantCulture));
                // Writes back only when the text differs from the current value. Input that
                // ChangeType cannot parse, e.g. "abc" for an int, throws FormatException and is
                // dropped, so the old value reappears next frame.
                if (text != Convert.ToString(value, CultureInfo.InvariantCulture))
                {
                    try
                    {
                        SetValue(field, property, target, Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                    }
                }
                return;
            }
            // Non-interactable members and other types, such as structs or objects, show their
            // ToString; a null value shows "null".
            GUI.Label(rect, entry.member.Name + ": " + (value ?? "null"));
        }

        private static void SetValue(FieldInfo field, PropertyInfo property, object target, object value)
        {
            if (field != null)
                field.SetValue(target, value);
            else
                property.SetValue(target, value);
        }

        private static bool IsStatic(MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field:
                    return field.IsStatic;
                case PropertyInfo property:
                    // A property's static-ness is taken from its getter.
                    return property.GetMethod.IsStatic;
                case MethodInfo method:
                    return method.IsStatic;
            }
            return false;
        }
    }
}
