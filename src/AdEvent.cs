/*
 * Defines a serializable record for one ad-layer event: an id, a timestamp, a free-form data
 * string, the EventType category and an AdListenerEvent status. The members of eventKeys are
 * spelled the same as the first four fields: id, date, data and type.
 */
using System;
using UnityEngine;
using AlbeTix.Ads;

[Serializable]
public class AdEvent
{
    public Int64                id;
    public DateTime             date;
    public String               data;
    public EventType            type;

    [Serializable]
    public enum EventType
    {
        AdEvent = 0,
        ServerEvent = 1,
        Error = 2,
        Warning = 3,
        Debug = 4,
        Info = 5,
        Command = 6,
    }

    [Serializable]
    public enum AdListenerEvent
    {
        AD_LOADED = 0,
        AD_CLOSED = 1,
        AD_NOT_LOADED = 2,
        AD_SHOWED = 3,
        AD_CLICKED = 4,
        AD_NOT_SHOWED = 5,
        AD_REWARD_RECEIVED = 6,
        AD_REWARD_NOT_GIVEN = 7,
        NONE = 8
    }

    [Serializable]
    public enum eventKeys
    {
        id,
        date,
        data,
        type
    }
	
	public AdEvent.AdListenerEvent status;
}
