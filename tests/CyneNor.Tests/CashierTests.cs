using System.Collections.Generic;
using System.Linq;
using CyneNor.Models;
using CyneNor.Server;
using Xunit;

namespace CyneNor.Tests
{
    public class CashierTests
    {
        [Fact]
        public void AccountFormFieldsFollowTheProfileFormAndItsRules()
        {
            var profile = new MemberProfile
            {
                Email = "a@b.cd",
                City = "Paris",
                ProfileForm = new List<ProfileFormElement>
                {
                    new ProfileFormElement { Name = "Email", IsReadOnly = true, IsMandatory = true },
                    new ProfileFormElement { Name = "FirstName", IsMandatory = true },
                    new ProfileFormElement { Name = "Zip", Regex = "^[0-9]{5}$" },
                    new ProfileFormElement { Name = "City" },
                    new ProfileFormElement { Name = "DateBirth" }, // not a text field
                    new ProfileFormElement { Name = "NoSuchField" },
                },
            };

            var fields = ProfileFormField.FromProfile(profile);
            Assert.Equal(new[] { "Email", "FirstName", "Zip", "City" }, fields.Select(f => f.Element.Name));
            Assert.Equal(new[] { true, false, true, true }, fields.Select(f => f.IsValid));

            fields[1].Value = " Ann ";
            fields[2].Value = "75A01";
            Assert.False(fields[2].IsValid);
            fields[2].Value = "75001";
            fields[0].Value = "changed@b.cd";
            fields[3].Value = "";
            Assert.All(fields, f => Assert.True(f.IsValid));

            var sent = new MemberProfile();
            fields.ForEach(f => f.ApplyTo(sent));
            Assert.Equal((null, "Ann", "75001", ""), (sent.Email, sent.FirstName, sent.Zip, sent.City));
        }
    }
}
