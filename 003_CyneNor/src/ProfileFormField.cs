using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor
{
    /// <summary>
    /// One field of the account window: a text property of the MemberProfile that an element of its
    /// ProfileForm names, read-only, mandatory and checked against the element's Regex as it says.
    /// </summary>
    public class ProfileFormField
    {
        private readonly PropertyInfo _property;

        private ProfileFormField(ProfileFormElement element, PropertyInfo property, MemberProfile profile)
        {
            Element = element;
            _property = property;
            Value = (string)property.GetValue(profile);
        }

        public ProfileFormElement Element { get; }

        public string Value { get; set; }

        public bool IsValid => Element.IsReadOnly || (string.IsNullOrWhiteSpace(Value)
            ? !Element.IsMandatory
            : string.IsNullOrEmpty(Element.Regex) || Regex.IsMatch(Value.Trim(), Element.Regex));

        public static List<ProfileFormField> FromProfile(MemberProfile profile)
        {
            return (profile.ProfileForm ?? new List<ProfileFormElement>())
                .Select(element => new { element, property = typeof(MemberProfile).GetProperty(element.Name ?? string.Empty) })
                .Where(x => x.property != null && x.property.CanWrite && x.property.PropertyType == typeof(string))
                .Select(x => new ProfileFormField(x.element, x.property, profile))
                .ToList();
        }

        public void ApplyTo(MemberProfile profile)
        {
            if (!Element.IsReadOnly)
                _property.SetValue(profile, Value?.Trim());
        }
    }
}
