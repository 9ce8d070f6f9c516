/*
 * Internal contract for ad settings: adding test devices, setting a URL prefix, and setting a
 * child-directed flag.
 */
using UnityEngine;

using AOT;

namespace AudienceNetwork
{
    internal interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
        void setIsChildDirected(bool childDirected);

    }
}
