/*
 * Generic error callback that passes caller-supplied extras together with the exception.
 */
using System;

namespace ZalviRen.VLP.Bluetooth {
    public delegate void ErrorCallback<TExtras>(TExtras extras, Exception e);
}
