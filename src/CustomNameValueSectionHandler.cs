/*
 * Makes a NameValueSectionHandler read each entry's name from a "SettingKey" attribute and its
 * value from a "SettingValue" attribute, overriding the base class's attribute names.
 */
namespace AppSettings_CS
{
    using System.Configuration;
    
    public class CustomNameValueSectionHandler : NameValueSectionHandler
    {
        
        public CustomNameValueSectionHandler() {
        }
        
        protected override string KeyAttributeName 
        {
            get 
            {
                return "SettingKey";
            }
        }
        
        protected override string ValueAttributeName {
            get {
                return "SettingValue";
            }
        }
    }

}
