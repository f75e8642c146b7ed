/*
 * Empty model type; TutorialCtrl.SetModel casts the base model to it.
 */
using UnityEngine;

namespace GameLogic
{
    public class TutorialModel : UIModel
    {
    }
}
