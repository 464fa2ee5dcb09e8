/*
 * Builds the objects every scene needs and the dialogs that several scenes reuse. Scene creates
 * the camera, the event system, the system canvas with its toast, loading overlay and app-level
 * components, and finally the scene canvas; scene builders then hang their panels under the
 * returned transform and call Activate last. The Themed overloads return their argument, so they
 * can wrap a Label or Btn call inline. The dialog builders create their root under the given
 * parent, and CouponDialog takes an existing message dialog so that one instance serves a whole
 * scene.
 */
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Objects every scene holds and the dialogs several scenes share.
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// White at 60% alpha; Prefabs uses it as the deselected text colour of list rows.
        /// </summary>
        public static readonly Color Dimmed = new Color(1f, 1f, 1f, 0.6f);

        /// <summary>
        /// Camera, event system, the persistent system canvas (a later copy removes itself) and the
        /// scene's canvas with its input wrapper; all inactive until <see cref="Activate"/>.
        /// </summary>
        public static Transform Scene(string canvasName)
        {
            Add<CameraSafeArea>(Node("Main Camera", null, false));
            Add<EventSystem>(Node("EventSystem", null, false));

            var system = Node("SystemCanvas", null, false);
            var toast = Node("Toast", system.transform, false);
            var overlay = Node("LoadingOverlay", system.transform, false);
            Label("LoadingOverlayText", overlay.transform, "Please wait...");
            // The inner Add runs first, so the SystemCanvas is attached to the same object before
            // it is passed to AppManager as _systemCanvas.
            Add<AppManager>(system, ("_systemCanvas", Add<SystemCanvas>(system, ("_toast", toast), ("_toastText", Label("ToastText", toast.transform, "")),
                ("_loadingOverlay", overlay))));
            Add<ResolutionHelper>(system);
            Add<ApplicationPauseControl>(system);
            Add<AppsFlyerTracker>(system);

            var canvas = Node(canvasName, null, false);
            Add<Canvas>(canvas);
            // The CanvasGroup sits on the scene canvas itself, so whatever AppInputWrapper does
            // through it applies to everything built under that canvas.
            Add<AppInputWrapper>(canvas, ("_applicationCanvasGroup", Add<CanvasGroup>(canvas)));
            // Callers parent their panels and dialogs to this transform.
            return canvas.transform;
        }

        /// <summary>
        /// Activates the scene's roots in creation order, as scene loading wakes its objects once their
        /// fields are set.
        /// </summary>
        public static void Activate()
        {
            foreach (var root in Engine.SceneObjects())
            {
                root.SetActive(true);
            }
        }

        public static Text Themed(Text text)
        {
            // Returning the same object lets a call read as Shared.Themed(Btn(...)) without a
            // separate variable.
            text.gameObject.AddComponent<ColorSchemeElement>();
            return text;
        }

        public static Button Themed(Button button)
        {
            button.gameObject.AddComponent<ColorSchemeElement>();
            return button;
        }

        public static ShowMessageDialog MessageDialog(Transform parent)
        {
            var go = Node("MessageDialog", parent, false);
            var text = Label("MessageText", go.transform, "");
            // The button is created without a listener, because OnButtonOkClick exists only once
            // the dialog component below has been added.
            var ok = Btn("MessageOkButton", go.transform, "OK", null);
            // The OK button is the object handed to the dialog as _selectOnEnable.
            var dialog = Add<ShowMessageDialog>(go, ("_text", text), ("_selectOnEnable", ok));
            ok.onClick.AddListener(dialog.OnButtonOkClick);
            return dialog;
        }

        public static GameObject LoadingDialog(Transform parent)
        {
            var go = Node("LoadingDialog", parent, false);
            Label("LoadingText", go.transform, "Please wait...");
            return go;
        }

        /// <summary>
        /// The message dialog is passed in rather than built here, so the coupon dialog reports
        /// through the scene's existing dialog.
        /// </summary>
        public static CouponDialog CouponDialog(Transform parent, ShowMessageDialog message)
        {
            var go = Node("CouponDialog", parent, false);
            Label("CouponTitle", go.transform, "Enter your coupon code");
            var code = Field("CouponCodeField", go.transform, "Coupon code");
            var redeem = Btn("CouponRedeemButton", go.transform, "Redeem", null);
            var loading = Node("CouponLoading", go.transform, false);
            Label("CouponLoadingText", loading.transform, "Checking the coupon...");
            Chain(code, redeem);
            // The code field serves both as the input and as the object selected when the dialog
            // is enabled.
            return Add<CouponDialog>(go, ("_selectOnEnable", code), ("_couponCodeInputField", code), ("_enterCouponButton", redeem),
                ("_loadingIcon", loading), ("_showMessageDialog", message));
        }

        /// <summary>
        /// First and last name fields of a card form.
        /// </summary>
        public static (ValidationInputField, ValidationInputField) NameFields(Transform parent)
        {
            return (VField("FirstNameField", parent, "First name", ValidationInputFieldType.Text),
                VField("LastNameField", parent, "Last name", ValidationInputFieldType.Text));
        }
    }
}
