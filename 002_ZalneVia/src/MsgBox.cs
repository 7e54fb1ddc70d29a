/*
 * Static helpers that show WPF message boxes with a fixed icon for each kind: information, error
 * and exclamation boxes with OK, and question boxes with Yes/No or Yes/No/Cancel. Every public
 * method goes through one of two private helpers: Show when an owner window is given, and ShowBox
 * without one. Show falls back to ShowBox when the owner is null, and both turn a null caption
 * into an empty string. Question methods return the clicked result; the others discard it.
 */
using System.Windows;

namespace ZalneVia
{
    /// <summary>
    /// 메시지 박스 (정보, 오류, 경고, 예/아니오, 예/아니오/취소)
    /// </summary>
    public static class MsgBox
    {
        public static void ShowInformation(string message, string caption = "")
        {
            ShowBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        /// <summary>
        /// Owner overloads pass the window to MessageBox so the box belongs to it.
        /// </summary>
        public static void ShowInformation(Window owner, string message, string caption = "")
        {
            Show(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        public static void ShowError(string message, string caption = "")
        {
            ShowBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public static void ShowExclamation(string message, string caption = "")
        {
            ShowBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
        }

        public static void ShowExclamation(Window owner, string message, string caption = "")
        {
            Show(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
        }

        /// <summary>
        /// 예/아니오 질문. isDefaultYes가 false이면 [아니오]에 포커스가 간다.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string message, string caption = "", bool isDefaultYes = true)
        {
            // Yes is the default result unless isDefaultYes is false, in which case No becomes the
            // default.
            return ShowBox(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                           isDefaultYes ? MessageBoxResult.Yes : MessageBoxResult.No);
        }

        public static MessageBoxResult ShowYesNo(Window owner, string message, string caption = "", bool isDefaultYes = true)
        {
            return Show(owner, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                        isDefaultYes ? MessageBoxResult.Yes : MessageBoxResult.No);
        }

        public static MessageBoxResult ShowYesNoCancel(string message, string caption = "")
        {
            // This overload always makes Yes the default.
            return ShowBox(message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
        }

        /// <summary>
        /// 예/아니오/취소 질문. defaultButton: 0 = 예, 1 = 아니오, 2 = 취소
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string message, string caption, int defaultButton)
        {
            // Any value other than 1 or 2 selects Yes. So 1 gives No, 2 gives Cancel, and 0, 5 or
            // -1 give Yes.
            MessageBoxResult def = defaultButton == 1 ? MessageBoxResult.No
                                 : defaultButton == 2 ? MessageBoxResult.Cancel : MessageBoxResult.Yes;
            return ShowBox(message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, def);
        }

        public static MessageBoxResult ShowYesNoCancel(string message, string caption, MsgBoxButton button)
        {
            // The enum is cast straight to MessageBoxButton because MsgBoxButton reuses its
            // numeric value. The default is Yes whatever button set is passed.
            return ShowBox(message, caption, (MessageBoxButton)button, MessageBoxImage.Question, MessageBoxResult.Yes);
        }

        private static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button,
                                             MessageBoxImage image, MessageBoxResult defaultResult)
        {
            // A null owner goes to ShowBox instead of being passed to the owner overload of
            // MessageBox.
            if (owner == null)
                return ShowBox(message, caption, button, image, defaultResult);
            return MessageBox.Show(owner, message, caption ?? string.Empty, button, image, defaultResult);
        }

        // 주인 창 없이 띄우는 경우는 Window 형식을 거치지 않는다.
        private static MessageBoxResult ShowBox(string message, string caption, MessageBoxButton button,
                                                MessageBoxImage image, MessageBoxResult defaultResult)
        {
            // A null caption is shown as an empty title, as in Show.
            return MessageBox.Show(message, caption ?? string.Empty, button, image, defaultResult);
        }
    }

    /// <summary>
    /// MsgBox 단추 구성 (값은 MessageBoxButton과 같다)
    /// </summary>
    public enum MsgBoxButton
    {
        /// <summary>
        /// Only member. Its value equals MessageBoxButton.YesNoCancel, so the cast in
        /// ShowYesNoCancel maps it exactly.
        /// </summary>
        YesNoCancel = MessageBoxButton.YesNoCancel
    }
}
