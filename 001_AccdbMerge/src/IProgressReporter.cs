/*
 * Reports a progress value through a given callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

interface IProgressReporter
{
	void ReportProgress(System.Action<double> progress, double value);
}
