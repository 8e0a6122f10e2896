/*
 * Holds one BI Publisher prompt for data binding: its label, type, date range, default value and
 * two string lists. Every setter stores the value and raises change notification through the base
 * class's OnPropertyChanged, given a lambda naming the property. Each string getter replaces null
 * with string.Empty and each list getter replaces null with a new empty list, keeping the
 * replacement, so readers never get null.
 */
using Selvivik.Entities;
using System.Collections.Generic;
using Selvivik.Common.Data;
using System.Linq.Expressions; 

namespace Selvivik.Data
{
    public class BIP_PromptModel : SelvivikViewModelBase
    {
        private string _id;
        private BIP_UIType _Prompt_Type;
        private string _Prompt_Label;
        private string _Prompt_StartDate;
        private string _Prompt_EndDate;
        private string _Prompt_DefaultValue;
        private List<string> _Prompt_Lov_Values;
        private List<string> _Prompt_Values;
        public string Id
        {
            get
            {
                // Empty input is stored back as string.Empty too, so setting null and reading
                // returns empty; this stored replacement raises no change notification.
                if (string.IsNullOrEmpty(_id)) { _id = string.Empty; }
                return _id;
            }
            set
            {
                // Notifies even when the new value equals the old one, since no comparison is
                // made.
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }
        public BIP_UIType Prompt_Type
        {
            get
            {
                return _Prompt_Type;
            }
            set
            {
                _Prompt_Type = value;
                OnPropertyChanged(() => Prompt_Type);
            }
        }
        public string Prompt_Label
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_Label)) { _Prompt_Label = string.Empty; }
                return _Prompt_Label;
            }
            set
            {
                _Prompt_Label = value;
                OnPropertyChanged(() => Prompt_Label);
            }
        }
        public string Prompt_StartDate
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_StartDate)) { _Prompt_StartDate = string.Empty; }
                return _Prompt_StartDate;
            }
            set
            {
                _Prompt_StartDate = value;
                OnPropertyChanged(() => Prompt_StartDate);
            }
        }
        public string Prompt_EndDate
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_EndDate)) { _Prompt_EndDate = string.Empty; }
                return _Prompt_EndDate;
            }
            set
            {
                _Prompt_EndDate = value;
                OnPropertyChanged(() => Prompt_EndDate);
            }
        }
        public string Prompt_DefaultValue
        {
            get
            {
                if (string.IsNullOrEmpty(_Prompt_DefaultValue)) { _Prompt_DefaultValue = string.Empty; }
                return _Prompt_DefaultValue;
            }
            set
            {
                _Prompt_DefaultValue = value;
                OnPropertyChanged(() => Prompt_DefaultValue);
            }
        }
        public List<string> Prompt_Lov_Values
        {
            get
            {
                // Created on first read and kept, so items added to the returned list stay on the
                // model. Adding items raises no property change; only assigning a new list does.
                if (_Prompt_Lov_Values == null) { _Prompt_Lov_Values = new List<string>(); }
                return _Prompt_Lov_Values;
            }
            set
            {
                _Prompt_Lov_Values = value;
                OnPropertyChanged(() => Prompt_Lov_Values);
            }
        }

        /// <summary>
        /// Kept apart from Prompt_Lov_Values; nothing in this class copies between the two or
        /// checks that chosen values appear in the offered list.
        /// </summary>
        public List<string> Prompt_Values
        {
            get
            {
                if (_Prompt_Values == null) { _Prompt_Values = new List<string>(); }
                return _Prompt_Values;
            }
            set
            {
                _Prompt_Values = value;
                OnPropertyChanged(() => Prompt_Values);
            }
        }
    }
}
