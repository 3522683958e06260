/*
 * Holds one row of the checklist screen, either a heading or a scored step. A row with an empty
 * result hides its result text, and both export methods use that hidden state to tell headings
 * from steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenarios
{
    public class ReportStep : MonoBehaviour
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _resultText;

        public bool IsStepCorrect { get; private set; }

        public void GenerateReport(string title, string result, bool isCorrect = true)
        {
            _titleText.text = title;
            _resultText.text = result;
            IsStepCorrect = isCorrect;
            // A heading is marked only by hiding its result text.
            if (result == string.Empty)
            {
                _resultText.gameObject.SetActive(false);
            }
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A heading comes out as a blank line, its title and another blank line. A step comes out
        /// as its title followed by its tab-indented result.
        /// </summary>
        public string SendResult()
        {
            var str = "";
            if (!_resultText.gameObject.activeSelf)
            {
                str += Environment.NewLine;
            }
            str += _titleText.text + Environment.NewLine;
            if (_resultText.gameObject.activeSelf)
            {
                str += "\t" + _resultText.text + Environment.NewLine;
            }
            else
            {
                str += Environment.NewLine;
            }
            return str;
        }

        /// <summary>
        /// This line is used for LMS records; for headings the result part is empty.
        /// </summary>
        public string SendResultForXAPI()
        {
            return _titleText.text + "  " + _resultText.text;
        }
    }
}
