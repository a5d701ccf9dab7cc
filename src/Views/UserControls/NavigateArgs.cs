/*
 * Extends Subject with an optional ShouFaItemData. DinoComparer orders NavigateArgs by date,
 * taking the ShouFaItemData date when present and the Subject date otherwise.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

using AppMarket.Model;
using System.Net.NetworkInformation;
using System.IO.IsolatedStorage;

namespace AppMarket.Views.UserControls
{
    public class NavigateArgs : Subject
    {
        public ShouFaItemData ShouFaItemData { get; set; }
    }

    public class DinoComparer : IComparer<NavigateArgs>
    {
        public int Compare(NavigateArgs x, NavigateArgs y)
        {
            string firstDate = string.Empty;
            string secondDate = string.Empty;
            if (x.ShouFaItemData != null)
            {
                firstDate = x.ShouFaItemData.ShouFaDate;
            }
            else
            {
                firstDate = x.date;
            }
            if (y.ShouFaItemData != null)
            {
                secondDate = y.ShouFaItemData.ShouFaDate;
            }
            else
            {
                secondDate = y.date;
            }
            // Each dash becomes the digit 0 and the result is parsed as one integer, so "12-3"
            // gives 1203; text made of anything other than digits and dashes throws here.
            int first_date = int.Parse(firstDate.Replace('-', '0'));
            int second_date = int.Parse(secondDate.Replace('-', '0'));
            
            // Larger numbers sort first: x returns 1 when its value is smaller, placing it after
            // y.
            if (first_date < second_date)
                return 1;
            else if (first_date > second_date)
                return -1;
            else if (first_date == second_date)
                return 0;

            return 0;
        }
    }
}
