using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using CyneNor.Server;

namespace CyneNor
{
    /// <summary>
    /// The account window: the profile's form fields, saved with ClientMsgType.UpdateMemberProfile.
    /// The server answers with the updated MemberProfile, which OBROZO keeps as its Profile.
    /// </summary>
    public partial class WinRegistrationAccount : Window
    {
        private readonly List<ProfileFormField> _fields;
        private bool _saving;

        public WinRegistrationAccount(Window owner)
        {
            InitializeComponent();
            if (owner != null)
                Owner = owner;

            Title = Dic.Get("LobbyAccount");
            cmdSave.Content = Dic.Get("GlobalSave");
            _fields = ProfileFormField.FromProfile(OBROZO.Current.Profile);
            icFields.ItemsSource = _fields;

            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            Closed += (s, e) => OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
            Loaded += (s, e) => Util.SubscribeWindowToAutoLogoff(this);
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            var invalid = _fields.FirstOrDefault(field => !field.IsValid);
            if (invalid != null)
            {
                WPFMessageBox.Show(this, $"{Dic.Get("AccountFieldInvalid")} {invalid.Element.Name}", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var profile = JObject.FromObject(OBROZO.Current.Profile).ToObject<MemberProfile>();
            foreach (var field in _fields)
                field.ApplyTo(profile);
            profile.Type = ClientMsgType.UpdateMemberProfile;

            _saving = true;
            _ = OBROZO.Current.SendAsync(profile, ClientMsgType.UpdateMemberProfile);
        }

        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (type != CustomMessageType.MemberProfile || !_saving)
                return;
            _saving = false;
            Dispatcher.BeginInvoke(() =>
            {
                if (IsVisible)
                    Close();
            });
        }
    }
}
