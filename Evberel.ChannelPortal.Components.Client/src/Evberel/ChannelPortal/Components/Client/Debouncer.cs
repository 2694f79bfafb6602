using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Holds back rapid value changes: only the last value set within the delay window is reported
/// through ValueUpdated, once the timer elapses.
/// </summary>
public class Debouncer< T >
{
	private readonly int _debounceTime;
	private System.Timers.Timer? _timer;
	private T? _value;
	private readonly object _timerLock = new();

	public EventCallback< T > ValueUpdated;

	public Debouncer( int debounceTime = 250 )
	{
		_debounceTime = debounceTime;
	}

	public T? Value
	{
		get { return _value; }
		set
		{
			_value = value;

			// Each set discards the pending timer before starting a new one, so a change restarts
			// the full delay rather than firing early.
			lock ( _timerLock )
			{
				UnsetTimer();
				SetTimer();
			}
		}
	}

	private void UnsetTimer()
	{
		if ( _timer is not null )
		{
			_timer.Enabled = false;
			_timer.Elapsed -= TimerTicked;
			_timer.Dispose();
			_timer = null;
		}
	}

	private void SetTimer()
	{
		_timer = new System.Timers.Timer( _debounceTime );
		_timer.Elapsed += TimerTicked;
		_timer.Enabled = true;
		_timer.Start();
	}

	private void TimerTicked( object? sender, EventArgs e )
	{
		// The timer is torn down before notifying, so it fires once per burst of changes and
		// reports the latest value. A tick of a timer that a later set has replaced is dropped.
		lock ( _timerLock )
		{
			if ( sender != _timer )
				return;
			UnsetTimer();
		}
		ValueUpdated.InvokeAsync( Value );
	}
}

public class DebouncerCallback< T >
{
	private readonly Debouncer< T > _debouncer;

	public DebouncerCallback( Func< T, Task > callback, int debounceTime = 250)
	{
		_debouncer = new Debouncer< T >( debounceTime ) { ValueUpdated = Microsoft.AspNetCore.Components.EventCallback.Factory.Create( this, ( T value ) => callback( value ) ) };
	}

	public void Invoke( T value )
	{
		_debouncer.Value = value;
	}
}
