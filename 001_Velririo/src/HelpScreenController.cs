/*
 * Pages through m_totalSteps help steps, reading each step's title, instruction and image from
 * keys ending in the step index. Enabling the screen goes back to step 0, and UpdateHelp refreshes
 * the buttons, content and page counter after every step change.
 */
using UnityEngine;
using System;
using System.Text;

public class HelpScreenController : CopatoonScreen
{
	[SerializeField] private UILabel m_title;
	[SerializeField] private UILabel m_instruction;
	[SerializeField] private UISprite m_image;
	[SerializeField] private int m_totalSteps;
	[SerializeField] private UIButton m_nextButton;
	[SerializeField] private UIButton m_prevButton;
	[SerializeField] private UILabel m_pages;
	
	private int m_currentStep = 0;

	protected override void OnEnable ()
	{
		m_currentStep = 0;
		UpdateHelp ();
	}
	
	public void NextButtonHandler ()
	{
		if (m_currentStep < m_totalSteps - 1)
		{
			++m_currentStep;
		}
		UpdateHelp ();
    }
	
	public void PrevButtonHandler ()
	{
		if (m_currentStep > 0)
		{
			--m_currentStep;
		}
		UpdateHelp ();
    }

	private void UpdateHelp ()
	{		
		// Buttons switch off at the ends. With 4 steps, next is off at step 3 and previous is off
		// at step 0.
		m_nextButton.isEnabled = m_currentStep < m_totalSteps - 1;
		m_nextButton.UpdateColor(m_currentStep < m_totalSteps - 1, true);

		m_prevButton.isEnabled = m_currentStep > 0;
		m_prevButton.UpdateColor(m_currentStep > 0, true);

		m_title.text = Localization.Get ("help_title_" + m_currentStep);
		m_image.spriteName = "help_image_" + m_currentStep;
		m_image.MakePixelPerfect ();
		
		// Formats the text
		m_instruction.text = Localization.Get ("help_instruction_" + m_currentStep);
		// For Arabic, NGUIText wraps the instruction into lines, then ReverseLines puts the lines
		// in reverse order.
		if (Localization.language.Equals ("Arabic"))
		{
			string cleanInstruction;
			bool wasCleaned = NGUIText.WrapText (m_instruction.text, out cleanInstruction, true);
			m_instruction.text = ReverseLines(cleanInstruction);
		}
		// The counter starts at 1: step 0 of 4 reads "1/4".
		m_pages.text = (m_currentStep + 1) + "/" + m_totalSteps;
		
	}

	public override void HandleAndroidBackButton ()
	{
		ShowPreviousScreen ();
	}

	private string ReverseLines (string text)
	{
		// Splitting on both '\n' and '\r' turns each "\r\n" pair into an empty line between them.
		// The lines are joined back with "\n " from last to first.
		string[] lines = text.Split(new char[] {'\n', '\r'});
		StringBuilder sb = new StringBuilder();
		for (int i = lines.Length - 1; i >= 0; --i)
		{
			sb.Append(lines[i]);
			if (i != 0)
			{
				sb.Append("\n ");
			}
		}
		return sb.ToString();
	}
}
