// Stand-in for I2 Localization's Localize component (small working replacement: writes its term's
// translation, with the parameters of its object, into the text component beside it, when its term or
// the language changes).
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        // Inspector
        public string mTerm = string.Empty;

        // Fields
        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        // Methods
        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        public void OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            var translation = LocalizationManager.GetTranslation(mTerm, applyParameters: true, localParametersRoot: gameObject);
            foreach (var component in GetComponents<Component>().Where(component => component != this))
            {
                var text = component.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (text != null && text.PropertyType == typeof(string) && text.CanWrite)
                {
                    text.SetValue(component, translation);
                    return;
                }
            }
        }
    }
}
