using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A font setting a text widget can select, named by UserDefinedFont. The text data using it
    /// are told when the setting changes, so their widgets redraw.
    /// </summary>
    public class DFont : INotifyPropertyChanged
    {
        private string userDefinedFont;
        /// <summary>
        /// The font setting's name; it is what the .rtkui file saves.
        /// </summary>
        public string UserDefinedFont
        {
            get => userDefinedFont;
            set
            {
                userDefinedFont = value;
                RaisePropertyChanged("UserDefinedFont");
            }
        }

        private string fontTTF;
        /// <summary>
        /// The .ttf file name of the font.
        /// </summary>
        public string FontTTF
        {
            get => fontTTF;
            set
            {
                fontTTF = value;
                RaisePropertyChanged("FontTTF");
            }
        }

        private bool isBold;
        public bool IsBold
        {
            get => isBold;
            set
            {
                isBold = value;
                RaisePropertyChanged("IsBold");
            }
        }

        private bool isItalic;
        public bool IsItalic
        {
            get => isItalic;
            set
            {
                isItalic = value;
                RaisePropertyChanged("IsItalic");
            }
        }

        private bool isVector;
        public bool IsVector
        {
            get => isVector;
            set
            {
                isVector = value;
                RaisePropertyChanged("IsVector");
            }
        }

        private byte fontSize;
        public byte FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }

        private readonly List<WeakReference<ITextData>> textDatas = new List<WeakReference<ITextData>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public DFont()
        {
        }

        /// <summary>
        /// Lets textData hear of later changes to this font.
        /// </summary>
        public void AttachTextData(ITextData textData)
        {
            if (textData == null)
                return;

            textDatas.RemoveAll(r => !r.TryGetTarget(out var t) || t == textData);
            textDatas.Add(new WeakReference<ITextData>(textData));
        }

        /// <summary>
        /// Also tells each attached text data that still uses this font that its font changed.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            foreach (var textDataRef in textDatas.ToArray())
            {
                if (textDataRef.TryGetTarget(out var textData) && textData is DTextClassData data && data.font == this)
                {
                    data.RaisePropertyChanged("font");
                }
            }
        }
    }
}
