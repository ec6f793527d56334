/*
 * A binding that resolves a service of type TService by name during AwakeEx and builds its data
 * from that service through an overridable GetData. StringRootBinding is a root binding for string
 * data.
 */
using System.Collections;
using System;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    public class ServiceToBinding<TService, TData> : Binding<TData> where TService : class, IDependencyObject
    {
        [SerializeField]
        private string SourceName;
        [Injected]
        protected TService Source;

        protected override IEnumerable AwakeEx()
        {
            // Base initialization and the lookup of Source by SourceName are waited on together,
            // so AwakeEx finishes only after both complete.
            yield return InitializationBehaviour.WaitAll(
                base.AwakeEx(),
                this.GetService(out Source, SourceName)
            );
        }

        protected override TData GetData()
        {
            return GetData(Source);
        }

        protected virtual TData GetData(TService source)
        {
            throw new NotImplementedException();
        }
    }


    public class StringRootBinding : RootBinding<string>
    {
    }
}
