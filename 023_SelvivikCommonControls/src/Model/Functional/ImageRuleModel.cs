using Selvivik.ArchitectedInterfaces;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// An image rule holds the selected region, its coordinates and size, and the selected and
    /// result screenshots as raw bytes.
    /// </summary>
    public class ImageRuleModel : RuleModelBase
    {
        private byte[] _selectedImage;
        private byte[] _resultImage;
        private Int32Rect _SelectedRectangle;
        private ImageRuleCondition _Imagecondition;
        private int _XPoint;
        private int _YPoint;
        private int _Width;
        private string _Description;
        private int _Height;

        public ImageRuleModel()
        {
            // Set in the constructor so every image rule reports the Image type, replacing the
            // General default from the base.
            Type = FunctionalRuleType.Image;
        }

        /// <summary>
        /// Property for holding the currently selected image information
        /// </summary>
        public byte[] SelectedImage
        {
            // Holds no copy of the array, so changes made through the returned reference are
            // shared with whoever set it.
            get { return _selectedImage; }
            set { _selectedImage = value; OnPropertyChanged(() => SelectedImage); }
        }

        /// <summary>
        /// Property for holding the subimage rule result
        /// </summary>
        public byte[] ResultImage
        {
            get { return _resultImage; }
            set { _resultImage = value; OnPropertyChanged(() => ResultImage); }
        }

        /// <summary>
        /// Property for holding the rectangle information
        /// </summary>
        public Int32Rect SelectedRectangle
        {
            // Int32Rect is a value type, so the rectangle is copied on every get and set, unlike
            // the image byte arrays.
            get { return _SelectedRectangle; }
            set { _SelectedRectangle = value; OnPropertyChanged(() => SelectedRectangle); }
        }

        /// <summary>
        /// Property for assigning image rule condition enumeration
        /// </summary>
        public ImageRuleCondition Imagecondition
        {
            get { return _Imagecondition; }
            set { _Imagecondition = value; OnPropertyChanged(() => Imagecondition); }
        }

        /// <summary>
        /// Property for getting the available in X-coordinate
        /// </summary>
        public int XPoint
        {
            get { return _XPoint; }
            set { _XPoint = value; OnPropertyChanged(() => XPoint); }
        }

        /// <summary>
        /// Property for getting the available in Y-coordinate
        /// </summary>
        public int YPoint
        {
            get { return _YPoint; }
            set { _YPoint = value; OnPropertyChanged(() => YPoint); }
        }

        /// <summary>
        /// Property for getting the availabe WIDTH information
        /// </summary>
        public int Width
        {
            get { return _Width; }
            set { _Width = value; OnPropertyChanged(() => Width); }
        }

        /// <summary>
        /// Property to get the description available in the newly created image rule
        /// </summary>
        public string Description
        {
            get
            {
                // Like Name, a null description is normalised to an empty string on read.
                if (string.IsNullOrEmpty(_Description))
                {
                    _Description = string.Empty;
                }

                return _Description;
            }
            set { _Description = value; OnPropertyChanged(() => Description); }
        }

        /// <summary>
        /// Property for getting the availabe HEIGHT information
        /// </summary>
        public int Height
        {
            get { return _Height; }
            set { _Height = value; OnPropertyChanged(() => Height); }
        }

        /// <summary>
        /// Shallow copy of RuleModelBase object
        /// </summary>
        /// <returns>New RuleModelBase object</returns>
        public override RuleModelBase ShallowCopy()
        {
            // The byte arrays are copied by reference, so the original and the copy share the same
            // image buffers.
            return (ImageRuleModel)this.MemberwiseClone();
        }

        /// <summary>
        /// Deep copy of RuleModelBase object
        /// </summary>
        /// <returns>New RuleModelBase object</returns>
        public override RuleModelBase DeepCopy()
        {
            // Only Name is duplicated; SelectedImage and ResultImage remain shared with the
            // original, so writing into those arrays affects both.
            ImageRuleModel other = (ImageRuleModel)this.MemberwiseClone();
            other.Name = String.Copy(Name);
            return other;
        }
    }
}
