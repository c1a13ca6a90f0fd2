/*
 * Supplies the fragments and tab titles for the pager that builds a new transaction, choosing
 * three or four tabs from the blocks of the shared form in TrxHelper._trx. Count works out the
 * layout once, and both GetItem and GetPageTitleFormatted branch on that same count, so each tab's
 * fragment and title stay in step. TrxHelper._trx and its Form must be set before Count is first
 * read, because Count reads them directly.
 */
using WFAndroidMobile.Fragments;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Helpers;
using Android.Content;
using Java.Lang;
using AndroidX.Fragment.App;

namespace WFAndroidMobile.Adapters
{
    /// <summary>
    /// Tabs for creating a transaction: header, attachments and comments, plus a detail tab when
    /// the form has a detail grid or detail report block.
    /// </summary>
    public class TransactionNewPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Used only to look up the tab title strings from resources.
        /// </summary>
        private Context _context;
        /// <summary>
        /// The same manager that is handed to the base pager adapter, kept so GetItem can commit a
        /// transaction on it.
        /// </summary>
        private FragmentManager _frgManager;
        /// <summary>
        /// Zero means the tab count has not been worked out yet; after the first read of Count it
        /// holds 3 or 4.
        /// </summary>
        private int _count = 0;

        public TransactionNewPagerAdapter(FragmentManager fm, Context context) :
            base(fm)
        {
            _context = context;
            _frgManager = fm;
        }

        public override int Count
        {
            get
            {
                // The tab count is worked out once and cached, so later changes to the form's
                // blocks do not change it. With no blocks the count is 3.
                if (_count == 0)
                {
                    bool hasDetailBlock = false;
                    // A null Blocks collection is treated like an empty one, so it gives no detail
                    // tab.
                    if (TrxHelper._trx.Form.Blocks != null)
                    {
                        foreach (brivoNorBlockObject item in TrxHelper._trx.Form.Blocks)
                        {
                            // The loop stops at the first DetailGrid or DetailReport block; for
                            // example, blocks of types Header then DetailReport set the count to 4
                            // on the second item.
                            if (item.blockType == BlockAttributes.BlockType.DetailGrid || item.blockType == BlockAttributes.BlockType.DetailReport)
                            {
                                hasDetailBlock = true;
                                break;
                            }
                        }

                    }

                    if (hasDetailBlock)
                    {
                        _count = 4;
                    }
                    else
                    {
                        _count = 3;
                    }
                }
                return _count;
            }
        }

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // A position outside the current tab range matches no case, so null is returned.
            AndroidX.Fragment.App.Fragment fragment = null;
            // Positions shift with the count: attachments is tab 1 with three tabs and tab 2 with
            // four. GetPageTitleFormatted must follow the same order.
            if (Count == 3)
            {
                switch (position)
                {
                    case 0:
                        fragment = new CreateHeaderFragment();
                        break;
                    case 1:
                        fragment = new CreateAttachmentsFragment();
                        break;
                    case 2:
                        fragment = new CreateCommentsFragment();
                        break;
                }
            }
            else
            {
                switch (position)
                {
                    case 0:
                        fragment = new CreateHeaderFragment();
                        break;
                    case 1:
                        fragment = new CreateDetailFragment();
                        break;
                    case 2:
                        fragment = new CreateAttachmentsFragment();
                        break;
                    case 3:
                        fragment = new CreateCommentsFragment();
                        break;
                }
            }

            // CommitAllowingStateLoss lets the commit go ahead without throwing even if the
            // activity has already saved its state.
            _frgManager.BeginTransaction().CommitAllowingStateLoss();
            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The titles use the same position order as GetItem: form, then detail when present,
            // then attachments and comments.
            string pageTitle = "";
            if (Count == 3)
            {
                switch (position)
                {
                    case 0:
                        pageTitle = _context.Resources.GetString(Resource.String.view_form);
                        break;
                    case 1:
                        pageTitle = _context.Resources.GetString(Resource.String.view_attachment);
                        break;
                    case 2:
                        pageTitle = _context.Resources.GetString(Resource.String.view_comment);
                        break;
                    // Any position past the last tab gets an empty title.
                    default:
                        pageTitle = "";
                        break;
                }
            }
            else
            {
                switch (position)
                {
                    case 0:
                        pageTitle = _context.Resources.GetString(Resource.String.view_form);
                        break;
                    case 1:
                        pageTitle = _context.Resources.GetString(Resource.String.view_detail);
                        break;
                    case 2:
                        pageTitle = _context.Resources.GetString(Resource.String.view_attachment);
                        break;
                    case 3:
                        pageTitle = _context.Resources.GetString(Resource.String.view_comment);
                        break;
                    default:
                        pageTitle = "";
                        break;
                }
            }

            // String resolves to Java.Lang.String here, since this file imports Java.Lang but not
            // System, which gives the ICharSequence the pager expects.
            return new String(pageTitle);
        }
    }
}
