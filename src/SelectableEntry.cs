/*
 * An Entry that holds its Android native view once InitializeNativeView supplies it and announces
 * it by event; reading NativeView before that throws.
 */
using System;
using Xamarin.Forms;
using View = Android.Views.View;

namespace Welvano
{
    public class SelectableEntry : Entry
    {
        public View NativeView
        {
            get
            {
                if (_NativeView == null)
                {
                    throw new Exception("Native view not set yet");
                }
                return _NativeView;
            }
            private set
            {
                _NativeView = value;
            }
        }
        private View _NativeView;

        public event EventHandler<View> NativeViewInitialized;

        public SelectableEntry() : base()
        {

        }

        /// <summary>
        /// Only the first call stores a view and raises NativeViewInitialized; later calls are
        /// ignored, even if they pass a different view.
        /// </summary>
        public void InitializeNativeView(View view)
        {
            if (_NativeView == null)
            {
                _NativeView = view;
                NativeViewInitialized?.Invoke(this, view);
            }
        }
    }
}
