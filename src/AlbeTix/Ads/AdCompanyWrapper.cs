/*
 * Abstract component base for ad network wrappers, each implementing Initialize with optional
 * parameters.
 */
using UnityEngine;

namespace AlbeTix.Ads
{
    public abstract class AdCompanyWrapper : MonoBehaviour
    {
        public abstract void Initialize(AdCompanyWrapperParameters parameters = null);
    }
}
