/*
 * Bridges the advanced evidence filter to data binding: each property reads and writes one
 * AdvancedEvidenceFilter instance and raises change notifications, including FilterExpression, so
 * bindings re-read the expression when date settings change. Setting a date switches date
 * filtering on, and start is kept no later than end by swapping the two values.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class AdvancedFilterViewModel : NotificationObject
    {
        
        private readonly AdvancedEvidenceFilter filter = new AdvancedEvidenceFilter();

        public string FilterExpression
        {
            get { return filter.FilterExpression; }
            set
            {
                filter.FilterExpression = value; 
                RaisePropertyChanged(() => FilterExpression);
            }
        }

        public bool IsDateFilter
        {
            get { 
                return filter.HasDateFilter;
                 }
            set
            {
                filter.HasDateFilter = value; 
                RaisePropertyChanged(() => IsDateFilter);
                RaisePropertyChanged(() => IsDateFilterRange);
                RaisePropertyChanged(() => FilterExpression);
            }
        }

        /// <summary>
        /// Reports a range only while date filtering is on; the setter likewise stores false
        /// whenever HasDateFilter is false.
        /// </summary>
        public bool IsDateFilterRange
        {
            get { 
                return filter.HasDateFilter && filter.IsDateFilterRange;
                 }
            set
            {
                filter.IsDateFilterRange = filter.HasDateFilter && value; 
                RaisePropertyChanged(() => IsDateFilterRange);
                RaisePropertyChanged(() => FilterExpression);
            }
        }

        public DateTime StartFilterDate
        {
            get { return filter.StartDateFilter; }
            set
            {
                // Example with a range active and end on 5 March: setting start to 10 March stores
                // 10 March as end and 5 March as start.
                if (IsDateFilterRange && EndFilterDate < value)
                {
                    var t = EndFilterDate;
                    EndFilterDate = value;
                    value = t;
                }
                 filter.StartDateFilter = value;                                          
                RaisePropertyChanged(() => StartFilterDate);
                // Assigning a start date turns date filtering on, and IsDateFilter's setter
                // re-announces the range and the expression.
                IsDateFilter = true;
            }
        }

        public DateTime EndFilterDate
        {
            get { return filter.EndDateFilter; }
            set
            {
                if(value < StartFilterDate)
                {
                    var t = StartFilterDate;
                    StartFilterDate = value;
                    value = t;
                }
                filter.EndDateFilter = value;                 
                RaisePropertyChanged(() => EndFilterDate);
                // Setting an end date asks for a range, but IsDateFilterRange's setter keeps it
                // off unless date filtering is already on.
                IsDateFilterRange = true;
            }
        }
    }
}
