/*
 * Reports whether any key is down by checking every Key value except None, and stops at the first
 * one found pressed.
 */
using System;
using System.Windows.Input;

namespace Jalsalio.UI.WPF
{
	public static class Keyboard
	{
		public static bool IsKeyPressed()
		{
			Array allKeys = Enum.GetValues(typeof(Key));
			bool isKeyPressed = false;
			foreach (Key key in allKeys)
			{
				if (key != Key.None)
				{
					if (System.Windows.Input.Keyboard.IsKeyDown(key))
					{
						isKeyPressed = true;
						break;
					}
				}
			}
			return isKeyPressed;
		}
	} // class Keyboard
} // namespace Jalsalio.UI.WPF
