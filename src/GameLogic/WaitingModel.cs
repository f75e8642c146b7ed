/*
 * Empty model type for the waiting window; it adds nothing to UIModel.
 */
using UnityEngine;

namespace GameLogic
{ 
    public class WaitingModel : UIModel
    {
    }
}
