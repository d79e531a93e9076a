/// <summary>
/// Lifecycle runs from Closed to Running to CancellationRequested to WaitingToClose.
/// </summary>
enum WorkerState : int {
	/// <summary>Window is closed.</summary>
	Closed,
	/// <summary>Service works.</summary>
	Running,
	/// <summary>Cancellation must be requested.</summary>
	CancellationRequested,
	/// <summary>Cancellation is requested, wait Thread to close.</summary>
	WaitingToClose,
}
