namespace Threading{using System;using System.Threading;
/// <summary>
/// A counting semaphore.
/// </summary>
class CountingSemaphore{
/// <summary>
    /// The value of the semaphore.
    /// </summary>
private long count;
/// <summary>
    /// The object to lock the semaphore with.
    /// </summary>
private object syncRoot=new object();
/// <summary>Creates a new instance of the Semaphore object with the given initial count.</summary>
/// <param name="initCount">The initial number of semaphore tokens.</param>
internal CountingSemaphore(int initCount){count=initCount;}
/// <summary>Acquires one token from the semaphore.</summary>
/// <param name="timeout">The time in milliseconds between checks for a free token.</param>
	internal void Wait(int timeout){lock(syncRoot){while(count==0){Monitor.Wait(syncRoot,timeout);}count--;}}
/// <summary>Releases one token back into the semaphore.</summary>
internal void Release(){lock(syncRoot){count++;Monitor.Pulse(syncRoot);}}}}
