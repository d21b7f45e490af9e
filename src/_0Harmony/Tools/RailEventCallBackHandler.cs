/*
 * Defines the handler signature that receives an event identifier together with its event data.
 */
using rail;

public delegate void RailEventCallBackHandler(RAILEventID event_id, EventBase data);
