/*
 * Contract for a reorderable list item: fixed Id, settable order, visibility and first or last
 * flags, change notification, and whether removal is allowed.
 */
using System.ComponentModel;

namespace ZalviRen.VLP.Models {

    public interface UIReorderElement : INotifyPropertyChanged {

        int Id { get; }
        int UIOrder { get; set; }
        bool UIIsVisible { get; set; }
        bool UIIsFirstItem { get; set; }
        bool UIIsLastItem { get; set; }
        bool UIAllowRemove { get; }
    }
}
