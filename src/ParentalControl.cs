/*
 * Holds a url together with a random addition question that is drawn as an immediate-mode dialog.
 * The constructor builds the question text and its correct answer. The caller invokes OnGUI on
 * each GUI pass and reads Solved and Canceled, which follow from the typed text and the back
 * button.
 */
using UnityEngine;

public class ParentalControl
{

    private const int NUM_OPERANDS = 2;
    private const string answerTextFieldName = "Solution";
    private const string clearTextFieldName = "Clear";

    private string url;
    private float[] operands = new float[NUM_OPERANDS];
    private string answer = string.Empty;
    private string expression;
    private float correctAnswer;

    private bool canceled;

    private System.DateTime dateTimeCreated;

    public bool readyToDispose;

    public float addedY;

    public ParentalControl(string url)
    {
        this.url = url;

        // Operand 0 is a whole number from 0 to 100, and operand 1 is a tenth from 0.0 to 0.9. For
        // example, Random.value 0.42 and 0.37 give 42 and round(3.33)/10 = 0.3, so the question
        // reads "42.0 + 0.3 = " and correctAnswer is 42.3.
        for (int i = 0; i < NUM_OPERANDS; i++)
        {
            if (i == 0)
            {
                operands[i] = Mathf.RoundToInt(Random.value * 100.0f);
            }
            else
            {
                operands[i] = Mathf.RoundToInt(Random.value * 9.0f) / 10f;
            }
        }

        expression = string.Empty;
        // build question.
        for (int i = 0; i < NUM_OPERANDS; i++)
        {
            expression += string.Format("{0:0.0}", operands[i]);
            if (i < (NUM_OPERANDS - 1))
            {
                expression += " + ";
            }
        }

        expression += " = ";

        float correctAns = 0f;
        for (int i = 0; i < NUM_OPERANDS; i++)
        {
            correctAns += operands[i];
        }
        correctAnswer = correctAns;

        answer = string.Empty;

        dateTimeCreated = System.DateTime.Now;

        // Millisecond runs from 0 to 999, so the dialog shifts down by 0 to just under 20 units;
        // for example, 730 ms gives 14.6. Dialogs created at different moments are therefore drawn
        // at different heights.
        addedY = dateTimeCreated.Millisecond / 50.0f;

    }

    public bool Canceled
    {
        get
        {
            return canceled;
        }
    }

    public string Url
    {
        get
        {
            return url;
        }
    }

    public bool Solved
    {
        get
        {
            float f;
            // Text that does not parse, including an empty field, counts as unsolved. The 0.001
            // tolerance absorbs float rounding, so typing "42.3" solves 42.0 + 0.3.
            if (float.TryParse(answer, out f))
            {
                return Mathf.Abs(f - correctAnswer) < 0.001;
            }
            return false;
        }
    }

    public Rect OnGUI()
    {
        float m = UIUtils.dialogMargin;
        float h = UIUtils.dialogButtonHeight * 0.8f;
        float w = UIUtils.dialogButtonWidth * 1.5f;
        float ww = w + 2f * m;
        // The box is four button heights tall plus a margin above and below, and it sits a fifth
        // of the free height below the top.
        float wh = h * (1 + 1 + 2) + 2f * m;
        float sx = (Screen.width - ww) / 2;
        float sy = (Screen.height - wh) / 5 + addedY;
        Rect dialogRect = new Rect(sx, sy, ww, wh);
        GUI.Box(dialogRect, TextManager.GetText("Parental Control"), UIUtils.BoxStyle);
        sy += h;
        GUI.Label(new Rect(sx + m, sy, w, h), TextManager.GetText("Please solve ") + expression, UIUtils.LabelStyle);
        sy += h;
        // When the answer field is focused programmatically it first shows "0" and
        // only becomes editable after a further input, so focusing, clearing and
        // editing are split over successive frames.
        if (dateTimeCreated.AddSeconds(0.25f) > System.DateTime.Now)
        {
            answer = "0.00";
            GUI.FocusControl(clearTextFieldName);
        }
        else if (dateTimeCreated.AddSeconds(0.5f) > System.DateTime.Now)
        {
            answer = string.Empty;
            GUI.FocusControl(answerTextFieldName);
        }
        GUI.SetNextControlName(answerTextFieldName);
        // Input is capped at 6 characters.
        answer = GUI.TextField(new Rect(sx + m, sy, w, h), answer, 6, UIUtils.TextFieldStyle);
        sy += h + m;

        GUI.SetNextControlName(clearTextFieldName);
        // Drawn far off-screen, this field serves only as a focus target, so focus can be moved
        // away from the answer field.
        GUI.TextField(new Rect(-1000f, -1000f, 100f, 20f), "0.00", UIUtils.TextFieldStyle);
        // Pressing back moves focus off the answer field and marks the dialog as canceled.
        if (MenuScriptBase.ShowBackIconButton())
        {
            Clear();
            canceled = true;
        }

        return dialogRect;
    }

    public void Clear()
    {
        GUI.FocusControl(clearTextFieldName);
        GUI.UnfocusWindow();
    }
}
