/*
 * Ties a Button, or failing that a Toggle, on the same object to an abstract OnClicked handler.
 * The base class finds the control in AwakeEx, subscribes in OnEnableEx and unsubscribes in
 * OnDisableEx; a toggle counts as a click only when it is switched on. The generic variants also
 * resolve one to three named services into Source fields and wait for them together with base
 * setup.
 */
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZALVETIA.Essentials
{
  public abstract class CSButton<T> : CSButton
  {
    [UnityEngine.SerializeField]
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

  public abstract class CSButton<T, T2> : CSButton
  {
    [UnityEngine.SerializeField]
    private string SourceName;
    [Injected] protected T Source;
    [UnityEngine.SerializeField]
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

  public abstract class CSButton<T, T2, T3> : CSButton
  {
    [UnityEngine.SerializeField]
    private string SourceName;
    [Injected] protected T Source;
    [UnityEngine.SerializeField]
    private string Source2Name;
    [Injected] protected T2 Source2;
    [UnityEngine.SerializeField]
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

  public abstract class CSButton : InitializationBehaviour, IPointerExitHandler
  {
    protected Button button;
    protected Toggle toggle;
    protected Selectable selectable;
    protected abstract void OnClicked();

    protected override IEnumerable AwakeEx()
    {
      yield return base.AwakeEx();

      button = GetComponent<Button>();

      // A Button takes priority. Without one, toggle and selectable both hold whatever
      // GetComponent<Toggle> returned, which may be null.
      if (button != null)
      {
        selectable = button;
      }
      else
      {
        toggle = GetComponent<Toggle>();
        selectable = toggle;
      }
    }

    protected override void OnEnableEx()
    {
      base.OnEnableEx();

      // Subscription is skipped for any control AwakeEx did not find. The matching removal in
      // OnDisableEx stops repeated enabling from piling up listeners.
      if (button != null)
        button.onClick.AddListener(OnClicked);

      if (toggle != null)
        toggle.onValueChanged.AddListener(OnToggled);
    }

    protected override void OnDisableEx()
    {
      base.OnDisableEx();

      if (button != null)
        button.onClick.RemoveListener(OnClicked);

      if (toggle != null)
        toggle.onValueChanged.RemoveListener(OnToggled);
    }

    /// <summary>
    /// Switching a toggle off does not call OnClicked; subclasses can override this to react to
    /// both states.
    /// </summary>
    protected virtual void OnToggled(bool isOn)
    {
      if(isOn)
        OnClicked();
    }

    /// <summary>
    /// When the pointer leaves, only a button is deselected with the same event data; toggles get
    /// no such call.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
      if (button != null)
        button.OnDeselect(eventData);
    }
  }
}
