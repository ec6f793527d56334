/*
 * Sets a CanvasGroup's interactable flag for subclasses, optionally inverted. The base class
 * caches the CanvasGroup in Awake. The generic variants resolve one to three named services into
 * Source fields alongside base setup, so subclasses can derive the state from them.
 */
using System.Collections;
using UnityEngine;

namespace ZALVETIA.Essentials
{
  /// <summary>
  /// RequireComponent makes Unity add a CanvasGroup, so the lookup in Awake always has one to find.
  /// </summary>
  [RequireComponent(typeof(CanvasGroup))]
  public abstract class CanvasGroupInteractability : InitializationBehaviour
  {
    [SerializeField] protected bool invert;
    CanvasGroup canvasGroup;

    protected override void Awake()
    {
      base.Awake();
      canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Writes interactable XOR invert, so with invert set, true becomes false. Unity's overloaded
    /// == makes this == null true once the component is destroyed, so later calls return without
    /// touching canvasGroup.
    /// </summary>
    protected void SetInteractable(bool interactable)
    {
      if(this == null)
        return;

      canvasGroup.interactable = interactable ^ invert;
    }
  }

  public abstract class CanvasGroupInteractability<T> : CanvasGroupInteractability
  {
    [SerializeField]
    private string SourceName;
    [Injected] protected T Source;

    protected override IEnumerable AwakeEx()
    {
      yield return WaitAll
      (
        base.AwakeEx(),
        this.GetService(out Source, SourceName)
      );
    }
  }

  public abstract class CanvasGroupInteractability<T, T2> : CanvasGroupInteractability
  {
    [SerializeField]
    private string SourceName;
    [Injected] protected T Source;
    [SerializeField]
    private string Source2Name;
    [Injected] protected T2 Source2;

    protected override IEnumerable AwakeEx()
    {
      yield return WaitAll
      (
        base.AwakeEx(),
        this.GetService(out Source, SourceName),
        this.GetService(out Source2, Source2Name)
      );
    }
  }

  public abstract class CanvasGroupInteractability<T, T2, T3> : CanvasGroupInteractability
  {
    [SerializeField]
    private string SourceName;
    [Injected] protected T Source;

    [SerializeField]
    private string Source2Name;
    [Injected] protected T2 Source2;

    [SerializeField]
    private string Source3Name;
    [Injected] protected T3 Source3;

    protected override IEnumerable AwakeEx()
    {
      yield return WaitAll
      (
        base.AwakeEx(),
        this.GetService(out Source, SourceName),
        this.GetService(out Source2, Source2Name),
        this.GetService(out Source3, Source3Name)
      );
    }
  }
}
