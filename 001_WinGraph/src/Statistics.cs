/*
 * Computes the min, max, sum, mean and standard deviation of a time series and publishes them as
 * formatted strings in dependency properties for binding. Min and max pair the sample's date,
 * formatted by FancyDateConverter, with its value. Sum, mean and deviation are computed on
 * unit-converted values and formatted by GetRealValueWithUnit. An empty list sets every property
 * to an empty string.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace WinGraph
{
    public class Statistics : DependencyObject
    {
        private static DependencyProperty minProperty = DependencyProperty.Register("Min", typeof(string), typeof(Statistics));
        private static DependencyProperty maxProperty = DependencyProperty.Register("Max", typeof(string), typeof(Statistics));
        private static DependencyProperty avgProperty = DependencyProperty.Register("Avg", typeof(string), typeof(Statistics));
        private static DependencyProperty sumProperty = DependencyProperty.Register("Sum", typeof(string), typeof(Statistics));
        private static DependencyProperty devProperty = DependencyProperty.Register("Dev", typeof(string), typeof(Statistics));
        
        public string Min
        {
            get { return (string)GetValue(minProperty); }
            set { SetValue(minProperty, value); }
        }
        public string Max
        {
            get { return (string)GetValue(maxProperty); }
            set { SetValue(maxProperty, value); }
        }
        public string Avg
        {
            get { return (string)GetValue(avgProperty); }
            set { SetValue(avgProperty, value); }
        }
        public string Sum
        {
            get { return (string)GetValue(sumProperty); }
            set { SetValue(sumProperty, value); }
        }
        public string Dev
        {
            get { return (string)GetValue(devProperty); }
            set { SetValue(devProperty, value); }
        }

        private Unit unit;

        /// <summary>
        /// Starts with all five strings empty, so bound views show nothing until UpdateStatistics
        /// runs.
        /// </summary>
        public Statistics(Unit unit)
        {
            this.unit = unit;
            SetValue(minProperty, "");
            SetValue(maxProperty, "");
            SetValue(avgProperty, "");
            SetValue(sumProperty, "");
            SetValue(devProperty, "");
        }

        public void UpdateStatistics(List<KeyValuePair<DateTime, double>> dataList)
        {
            // NaN samples are included by default. A NaN spreads into the sum, mean and deviation,
            // but comparisons with NaN are false, so it never becomes the min or max.
            UpdateStatistics(dataList, false);
        }

        public void UpdateStatistics(List<KeyValuePair<DateTime, double>> dataList, bool ignoreNaN)
        {
            string min = "";
            string max = "";
            string avg = "";
            string dev = "";
            string sum = "";

            FancyDateConverter dateConverter = new FancyDateConverter();

            if (dataList.Count > 0)
            {
                // Max
                double maxValue = double.MinValue;
                double minValue = double.MaxValue;

                // Sum                
                double sumValue = 0;

                int points = 0;

                for (int i = 0; i < dataList.Count; i++)
                {
                    // With ignoreNaN, NaN samples are left out of every statistic and out of the
                    // point count.
                    if (ignoreNaN && double.IsNaN(dataList[i].Value))
                        continue;

                    // The strict comparison keeps the earliest sample when several share the
                    // maximum; the same holds for the minimum.
                    if (dataList[i].Value > maxValue)
                    {
                        maxValue = dataList[i].Value;
                        max = (string)dateConverter.Convert(dataList[i].Key, null, null, null) + " " + unit.GetValueWithUnit(maxValue);
                    }

                    if (dataList[i].Value < minValue)
                    {
                        minValue = dataList[i].Value;
                        min = (string)dateConverter.Convert(dataList[i].Key, null, null, null) + " " + unit.GetValueWithUnit(minValue);
                    }

                    // The sum uses unit-converted values, whereas min and max pass raw values to
                    // GetValueWithUnit.
                    sumValue += unit.GetValue(dataList[i].Value);
                    points++;
                }

                sum = unit.GetRealValueWithUnit(sumValue);

                // Avg
                double avgValue = sumValue / points;
                // If every sample was a skipped NaN, points is zero and the mean is 0/0, which is
                // NaN.
                avg = unit.GetRealValueWithUnit(avgValue);

                // Dev
                sumValue = 0.0;
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (ignoreNaN && double.IsNaN(dataList[i].Value))
                        continue;
                    sumValue += Math.Pow(unit.GetValue(dataList[i].Value) - avgValue, 2);
                }
                // This is the population deviation, dividing by points rather than points - 1. For
                // example, values 1, 2, 3 give mean 2 and squared gaps 1, 0, 1, so the result is
                // sqrt(2/3) ≈ 0.816.
                dev = unit.GetRealValueWithUnit(Math.Sqrt(sumValue / points));
            }

            SetValue(minProperty, min);
            SetValue(maxProperty, max);
            SetValue(avgProperty, avg);
            SetValue(sumProperty, sum);
            SetValue(devProperty, dev);
        }
    }
}
