using ZalviRen.VLP.Controls;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Loads one result of type T for a view: shows the view's loading indicator (unless the update
    /// is silent), then hands the result to onLoadSuccess, an empty result to OnEmptyResult and an
    /// error to the view. The view may be null, then nothing is shown. Data marked dirty is loaded
    /// again when the view appears, or at once, silently, while it is shown.
    /// </summary>
    public abstract class BaseDataLoadVM<T> : INotifyPropertyChanged
    {
        private IBaseView view;
        private bool dialogOnError;
        private bool isDataDirty;
        private bool isAppeared;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseDataLoadVM(IBaseView view, bool dialogOnError)
        {
            this.view = view;
            this.dialogOnError = dialogOnError;
        }

        protected IBaseView View => view;

        public bool IsDataDirty
        {
            get => isDataDirty;
            set
            {
                isDataDirty = value;
                if (shouldRefreshDirtyData())
                {
                    LoadDataAsync(true);
                }
            }
        }

        public async Task LoadDataAsync(bool silentUpdate)
        {
            isDataDirty = false;
            if (!silentUpdate)
            {
                view?.ShowLoading();
            }
            try
            {
                T result = await loadDataAsyncImpl(silentUpdate);
                if (IsEmptyResult(result))
                {
                    OnEmptyResult();
                }
                else
                {
                    hideAllMessages();
                    onLoadSuccess(result);
                }
            }
            catch (Exception e)
            {
                view?.OnError(e, dialogOnError);
            }
            finally
            {
                if (!silentUpdate)
                {
                    view?.HideLoading();
                }
            }
        }

        public virtual void OnAppearing()
        {
            isAppeared = true;
            if (shouldRefreshDirtyData())
            {
                LoadDataAsync(false);
            }
        }

        public virtual void OnDisappearing()
        {
            isAppeared = false;
        }

        protected virtual bool shouldRefreshDirtyData()
        {
            return isDataDirty && isAppeared;
        }

        protected abstract bool IsEmptyResult(T result);

        protected abstract Task<T> loadDataAsyncImpl(bool silentUpdate);

        protected abstract void onLoadSuccess(T result);

        protected virtual void OnEmptyResult()
        {
            showEmptyView();
        }

        protected void showEmptyView()
        {
            view?.OnEmptyContent();
        }

        protected void hideAllMessages()
        {
            view?.HideAllMesages();
        }
    }
}
