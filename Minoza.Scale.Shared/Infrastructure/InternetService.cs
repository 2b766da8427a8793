using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Minoza.Scale.Shared.Infrastructure;

public class InternetService: IInternetService, IDisposable
{
	private readonly object _lock = new();
	private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(3);
	private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(10);
	private Timer? _timer;
	private bool? _isConnected;
	private int _checking; // interlocked: at most one Probe at a time
	// Settings SHOP_PROBE_HOST / SHOP_PROBE_PORT, the code's values as default; read at each probe.
	private static string ProbeHost => Environment.GetEnvironmentVariable("SHOP_PROBE_HOST") is { Length: > 0 } host ? host : "api.connectivity-check.example";
	private static int ProbePort => int.TryParse(Environment.GetEnvironmentVariable("SHOP_PROBE_PORT"), out var port) ? port : 443;

	/// <summary>Raised from the background thread only when the state actually flips.</summary>
	public event Action<bool>? ConnectionChanged;

	/// <summary>Last probe result; null until the first probe has run.</summary>
	public bool? LastKnownState
	{
		get { lock (_lock) { return _isConnected; } }
	}

	public bool IsConnected()
	{
		lock (_lock)
		{
			// While the background loop is running the cached value is authoritative.
			if (_timer != null && _isConnected is { } cached)
				return cached;
		}
		return Probe();
	}

	public void CheckConnection()
	{
		lock (_lock)
		{
			if (_timer != null)
				return;

			// Prime + poll on a threadpool thread: the first probe does not block the caller.
			_timer = new Timer(_ => Check(), null, TimeSpan.Zero, CheckInterval);
		}

		NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
		NetworkChange.NetworkAddressChanged += OnNetworkChanged;
	}

	public void StopCheckConnection()
	{
		NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
		NetworkChange.NetworkAddressChanged -= OnNetworkChanged;

		lock (_lock)
		{
			_timer?.Dispose();
			_timer = null;
		}
	}

	private void OnNetworkChanged(object? sender, EventArgs e)
	{
		// Up/down transition: re-probe right away instead of waiting up to CheckInterval.
		Task.Run(Check);
	}

	private void Check()
	{
		if (Interlocked.Exchange(ref _checking, 1) == 1)
			return; // another probe (timer vs. network-change event) is already running

		try
		{
			var connected = Probe();
			bool changed;
			lock (_lock)
			{
				changed = _isConnected != connected;
				_isConnected = connected;
			}

			if (changed)
				Notify(connected);
		}
		finally
		{
			Interlocked.Exchange(ref _checking, 0);
		}
	}

	private void Notify(bool connected)
	{
		var handlers = ConnectionChanged;
		if (handlers == null)
			return;

		// One UI subscriber throwing must not skip the rest or kill this background thread.
		foreach (Action<bool> handler in handlers.GetInvocationList())
		{
			try { handler(connected); } catch { /* isolate subscribers from each other */ }
		}
	}

	private static bool Probe()
	{
		if (!NetworkInterface.GetIsNetworkAvailable())
			return false;

		try
		{
			using var tcpClient = new TcpClient();
			return tcpClient.ConnectAsync(ProbeHost, ProbePort).Wait(ProbeTimeout) && tcpClient.Connected;
		}
		catch
		{
			return false;
		}
	}

	public void Dispose()
	{
		StopCheckConnection();
	}
}
