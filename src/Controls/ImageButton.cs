/*
 * Swaps the picture a button shows as its state changes: each image setter and each mouse-enter,
 * mouse-leave or press change calls ShowImage, which reads the current state and loads the
 * matching path into the one Image that serves as the button's content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// A button showing the picture ImageNormal names, ImageOver while the mouse is over it and
    /// ImageDown while it is pressed.
    /// </summary>
    public class ImageButton : Button
    {
        private Image _image = new Image();
        private string _imageNormal = "";
        private string _imageOver = "";
        private string _imageDown = "";

        public ImageButton()
        {
            // The same Image stays as the content for the button's whole life; only its Source is
            // replaced.
            this.Content = _image;
        }

        public string ImageNormal
        {
            get { return _imageNormal; }
            set { _imageNormal = value; ShowImage(); }
        }

        public string ImageOver
        {
            get { return _imageOver; }
            set { _imageOver = value; ShowImage(); }
        }

        public string ImageDown
        {
            get { return _imageDown; }
            set { _imageDown = value; ShowImage(); }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ShowImage();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ShowImage();
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            ShowImage();
        }

        private void ShowImage()
        {
            // A press outranks hover, and hover outranks normal, so pressing while the mouse is
            // over the button shows ImageDown.
            string picture = IsPressed ? _imageDown : (IsMouseOver ? _imageOver : _imageNormal);
            // An empty path clears the picture instead of loading one, and a path is accepted as
            // either relative or absolute.
            _image.Source = string.IsNullOrEmpty(picture) ? null : new BitmapImage(new Uri(picture, UriKind.RelativeOrAbsolute));
        }
    }
}
