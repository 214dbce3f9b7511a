using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using CyneNor.Common;

namespace CyneNor
{
    public class MessageBoxViewModel : BaseViewModel
    {
        private readonly WPFMessageBoxWindow _view;
        private readonly MessageBoxButton _button;
        private bool _closing;

        public MessageBoxViewModel(WPFMessageBoxWindow view, string caption, string message, MessageBoxButton button,
            MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options, string[] labels)
        {
            _view = view;
            _button = button;
            Caption = caption;
            Message = message;
            Image = image;
            Options = options;
            Result = defaultResult;
            // labels are given in the order Yes, No, OK, Cancel; an empty one keeps the default text
            string Label(int index, string key) => labels != null && labels.Length > index && !string.IsNullOrEmpty(labels[index]) ? labels[index] : Dic.Get(key);
            if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
            {
                Buttons.Add(new MessageBoxButtonViewModel(Label(0, "GlobalYes"), Choose(MessageBoxResult.Yes)));
                Buttons.Add(new MessageBoxButtonViewModel(Label(1, "GlobalNo"), Choose(MessageBoxResult.No)));
            }
            else
            {
                Buttons.Add(new MessageBoxButtonViewModel(Label(2, "GlobalOk"), Choose(MessageBoxResult.OK)));
            }
            if (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel)
            {
                Buttons.Add(new MessageBoxButtonViewModel(Label(3, "GlobalCancel"), Choose(MessageBoxResult.Cancel)));
            }
            EscapeCommand = Choose(EscapeResult);
            CloseCommand = new RelayCommand(_ =>
            {
                if (!_closing)
                    Result = EscapeResult;
            });
        }

        public string Caption { get; }
        public string Message { get; }
        public MessageBoxImage Image { get; }
        public MessageBoxOptions Options { get; }
        public MessageBoxResult Result { get; private set; }
        public List<MessageBoxButtonViewModel> Buttons { get; } = new List<MessageBoxButtonViewModel>();
        public ICommand EscapeCommand { get; }
        public ICommand CloseCommand { get; }

        // closing the box without a choice answers as its Cancel or No button would
        private MessageBoxResult EscapeResult =>
            _button == MessageBoxButton.OK ? MessageBoxResult.OK :
            _button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;

        private ICommand Choose(MessageBoxResult result)
        {
            return new RelayCommand(_ =>
            {
                Result = result;
                _closing = true;
                _view.Close();
            });
        }
    }

    public class MessageBoxButtonViewModel
    {
        public MessageBoxButtonViewModel(string label, ICommand command)
        {
            Label = label;
            Command = command;
        }

        public string Label { get; }
        public ICommand Command { get; }
    }
}
