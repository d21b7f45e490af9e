/*
 * Event callback receiving an event id and a raw data pointer.
 */
using System;
using rail;

public delegate void RailEventCallBackFunction(RAILEventID event_id, IntPtr data);
