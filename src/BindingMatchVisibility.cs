/*
 * Shows the object when two bindings hold equal data, compared with the type's default equality
 * comparer.
 */
using System.Collections.Generic;
using ZALVETIA.Essentials;

abstract public class BindingMatchVisibility<T> : Visibility<IBinding<T>, IBinding<T>>
{
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// When both are unbound the invert flag itself is passed; when only one is bound, the data
		// is still compared.
		if (Source.IsBound == false && Source2.IsBound == false)
		{
			SetVisible(invert);
			return;
		}

		SetVisible(EqualityComparer<T>.Default.Equals(Source.Data, Source2.Data));
	}
}
