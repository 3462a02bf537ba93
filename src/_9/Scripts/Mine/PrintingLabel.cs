/*
 * Types text into a label one step every printingTime seconds with an underscore cursor, skipping
 * over color tags, and shows the full text once the cursor reaches the last character. Init must
 * be called before anything appears.
 */
using UnityEngine;

public class PrintingLabel : MonoBehaviour
{
	public UILabel lbLabel;

	public float printingTime = 0.02f;

	private string text;
	private float printTimer;
	private bool printComplete;
	private int charCount;
	private int cursorPos;

	public void Init(string _text)
	{
		this.lbLabel.text = string.Empty;
		this.text = _text;

		this.printTimer = Time.time + this.printingTime;
		this.printComplete = false;

		this.cursorPos = 0;
		this.charCount = text.Length;
	}

	void Update()
	{
		// Empty text never prints, since charCount is 0.
		if(!this.printComplete && this.charCount > 0)
		{
			if(this.printTimer < Time.time)
			{
				this.printTimer = Time.time + this.printingTime;

				// Stopping one short of the end lets the final step show the full text without the
				// cursor.
				if(this.cursorPos < this.charCount - 1)
				{
					// 색변환 명령어 을 건너 뛰며 표시
					if(this.text.Substring(this.cursorPos, 1) == "[" && this.text.Substring(this.cursorPos, 2) != "[-")
					{
						// Skips 8 characters, the length of a tag such as [00d2ff], and clamps the
						// result to the text length.
						this.cursorPos += 8;
						if(this.cursorPos > this.charCount)
						{
							this.cursorPos = this.charCount;
						}
					}
					else
					{
						this.cursorPos += 1;
					}
					
					this.lbLabel.text = this.text.Substring(0, this.cursorPos) + "_";
				}
				else
				{
					this.lbLabel.text = this.text;
					this.printComplete = true;
				}
			}
		}
	}
}
