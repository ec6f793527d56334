using System;

namespace ZALVETIA.Essentials.CheatGui
{
    /// <summary>
    /// Shows a field or property in the debug window, editable when interactable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CheatGuiDisplayableAttribute : Attribute
    {
        public bool isInteractable;
        public bool includeInBuild;
        public bool persistentEntry;

        public CheatGuiDisplayableAttribute(bool isInteractable = true, bool includeInBuild = false, bool persistentEntry = false)
        {
            this.isInteractable = isInteractable;
            this.includeInBuild = includeInBuild;
            this.persistentEntry = persistentEntry;
        }
    }

    /// <summary>
    /// Shows a method as a button of the debug window.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatGuiInvokableAttribute : Attribute
    {
        public bool includeInBuild;
        public bool persistentEntry;

        public CheatGuiInvokableAttribute(bool includeInBuild = false, bool persistentEntry = false)
        {
            this.includeInBuild = includeInBuild;
            this.persistentEntry = persistentEntry;
        }
    }

    /// <summary>
    /// A method that draws its own content in the debug window: Cursor M(Cursor) or
    /// Cursor M(Cursor, bool isRenderPass).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatGuiCustomContentAttribute : Attribute
    {
    }

    /// <summary>
    /// The component's title in the debug window is extended by its ToString.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CheatGuiExtendedComponentTitleAttribute : Attribute
    {
    }
}
