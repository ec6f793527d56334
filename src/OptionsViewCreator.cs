/*
 * Builds the options screen once at startup. After OptionsManager is obtained, it instantiates one
 * prefab for each platform entry under instantiationParent, optionally under per-group container
 * objects. It then links the prefabs' Selectable components into an explicit navigation chain.
 * Entries whose root carries an AOptionEntry are collected, so SomethingToApply can ask each of
 * them, and their Changed events are forwarded as this object's own SetChanged until OnDestroyEx
 * unsubscribes them.
 */
using System.Collections;
using System.Linq;
using ZALVETIA.Essentials;
using UnityEngine;
using UnityEngine.UI;

public class OptionsViewCreator : InitializationBehaviour
{
    /// <summary>
    /// Sets the axis of the navigation chain. None leaves each prefab's navigation exactly as
    /// authored.
    /// </summary>
    public enum NaviationList
    {
        None,
        Vertical,
        Horizontal
    }

    [SerializeField] private Transform instantiationParent;
    [SerializeField][Tooltip("All created entries get searched for their Selectable. The navigation is set to Explicit and they are chained vertically or horizontally")] private NaviationList naviagtionList = NaviationList.Vertical;
    [SerializeField][Tooltip("if set: optionGroupPrefabs are created and options are grouped as childs undeneath based on group settings in optionsManager")] private GameObject optionGroupPrefab;
    [Injected] private OptionsManager optionsManager;

    /// <summary>
    /// Holds only entries whose root object has an AOptionEntry component, because GetComponent
    /// does not search children.
    /// </summary>
    private System.Collections.Generic.List<AOptionEntry> createdOptions = new System.Collections.Generic.List<AOptionEntry>();


    protected override IEnumerable AwakeEx()
    {
        // BuildOptionsView reads optionsManager, so it runs only after both the base awake and the
        // service lookup have finished.
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out optionsManager));

        BuildOptionsView();
    }

    private void Option_Changed(IDependencyObject obj)
    {
        SetChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetChanged();
    }

    /// <summary>
    /// Returns false for an empty list. Otherwise it returns true as soon as one created option
    /// reports pending changes.
    /// </summary>
    public bool SomethingToApply()
    {
        return createdOptions.Any(x => x.SomethingToApply());
    }

    private void BuildOptionsView()
    {
        var elements = optionsManager.PlatformEntries;
        var useGroupPrefab = optionGroupPrefab != null;
        if (useGroupPrefab)
        {
            // GroupBy keeps groups in the order of their first appearance and keeps the original
            // order inside each group, so entries of a group become adjacent. For example, groups
            // A, B, A, C become A, A, B, C, which lets the loop create each group container only
            // once.
            elements =
                elements
                    .GroupBy(x => x.optionGroup)
                    .SelectMany(x => x)
                    .ToList();
        }

        // Starts as an empty string, so an entry with an empty group never enters the group
        // branch. A null or whitespace group sends parent back to instantiationParent without
        // updating this value.
        var lastKnownOptionGroup = "";

        var parent = instantiationParent;
        Selectable lastSelectedObj = null;

        // The using block releases the lock even if instantiating a prefab throws.
        using (Initializer.Lock())
        {
            for (var i = 0; i < elements.Count; i++)
            {
                var curEntry = elements[i];
                if (useGroupPrefab && lastKnownOptionGroup != curEntry.optionGroup)
                {
                    if (string.IsNullOrWhiteSpace(curEntry.optionGroup))
                    {
                        parent = instantiationParent;
                    }
                    else
                    {
                        lastKnownOptionGroup = curEntry.optionGroup;
                        parent = GameObjectHelper.Instantiate(
                                optionGroupPrefab,
                                instantiationParent,
                                name: curEntry.optionGroup)

                            .transform;
                    }
                }

                var instantiatedObj = GameObjectHelper.Instantiate(elements[i].optionPrefab, parent);
                var curOption = instantiatedObj.GetComponent<AOptionEntry>();
                if (naviagtionList != NaviationList.None)
                {
                    var selectObj = instantiatedObj.GetComponentInChildren<Selectable>();
                    // The first Selectable found starts the chain, and its navigation stays
                    // untouched until a second one appears. If the first entries have no
                    // Selectable, the chain starts at the first entry that does.
                    if (lastSelectedObj == null)
                    {
                        lastSelectedObj = selectObj;
                    }
                    // An entry without a Selectable is left out of the chain.
                    else if (selectObj != null)
                    {
                        if (naviagtionList == NaviationList.Vertical)
                        {
                            // A new Navigation replaces every field, so the previous element keeps
                            // only the up link it received when it was chained and gains the down
                            // link. The very first element keeps any selectOnUp from its prefab
                            // but switches to Explicit mode.
                            lastSelectedObj.navigation =
                                new Navigation
                                {
                                    mode = Navigation.Mode.Explicit,
                                    selectOnUp = lastSelectedObj.navigation.selectOnUp,
                                    selectOnDown = selectObj
                                };

                            // The new element gets only its up link. Its down link is set when the
                            // next element is chained, so the last element has none.
                            selectObj.navigation =
                                new Navigation
                                {
                                    mode = Navigation.Mode.Explicit,
                                    selectOnUp = lastSelectedObj
                                };
                        }
                        else
                        {
                            // Same scheme as the vertical case, with left and right in place of up
                            // and down.
                            lastSelectedObj.navigation =
                                new Navigation
                                {
                                    mode = Navigation.Mode.Explicit,
                                    selectOnLeft = lastSelectedObj.navigation.selectOnLeft,
                                    selectOnRight = selectObj
                                };

                            selectObj.navigation =
                                new Navigation
                                {
                                    mode = Navigation.Mode.Explicit,
                                    selectOnLeft = lastSelectedObj
                                };
                        }

                        lastSelectedObj = selectObj;
                    }
                }

                if (curOption != null)
                {
                    createdOptions.Add(curOption);
                    // This handler stays subscribed until OnDestroyEx removes it.
                    curOption.Changed += Option_Changed;
                }
            }
        }

        // Signals a single change after the whole view is built, not one per entry.
        SetChanged();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        // Detaches from every collected option so that none of them calls Option_Changed on this
        // destroyed view.
        createdOptions.ForEach(x => x.Changed -= Option_Changed);
    }
}
