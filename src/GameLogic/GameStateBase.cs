/*
 * Base for game states: name falls back to the runtime type name and is cached on first read; all
 * four lifecycle hooks are empty virtuals.
 */
using UnityEngine;
namespace GameLogic
{
    public abstract class GameStateBase : IState
    {
        public virtual string name
        {
            get
            {
                if (_name == null)
                {
                    _name = this.GetType().Name;
                }
                return _name;
            }
        }

        /// <summary>
        /// A subclass that sets _name before the first read replaces the type-name default.
        /// </summary>
        protected string _name;

        /***
         * 是否在加载中
         */
        public bool isLoading{get;protected set;}

        public virtual void OnStateEnter()
        {
            
         }

        public virtual void OnStateLeave()
        {

        }
        public virtual void OnStateOverride()
        {

        }
        public virtual void OnStateResume()
        {
            
        }
    }
}
