// Stand-in for I2 Localization's parameters (small working replacement: named values that replace
// {[NAME]} in the translations of the Localize components on the same object).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        IEnumerable<string> ParameterNames { get; }

        string GetParameterValue(string Param);

        void SetParameterValue(string Param, string Value, bool localize = true);
    }

    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        // Fields
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public IEnumerable<string> ParameterNames => parameters.Keys;

        // Methods
        public string GetParameterValue(string Param) => parameters.TryGetValue(Param, out var value) ? value : null;

        public void SetParameterValue(string Param, string Value, bool localize = true)
        {
            parameters[Param] = Value;
            if (localize)
            {
                foreach (var target in GetComponents<Localize>())
                {
                    target.OnLocalize(true);
                }
            }
        }
    }
}
