using System;
using System.Xml.Serialization;
using Manticore;
using Microsoft.Xna.Framework;


namespace Manticore.Objects.System.Commands
{
    public class FN_PushBack :
        ICommand
    {
        private readonly string[] mDesc = new string[] 
        {
            "PushBack [target entity], [x component], [y component]",
			"The name of entity to push backwards",
            "The X force",
            "The Y force"
        };

        
        public FN_PushBack()
        {
        }

        /// <summary>
        /// Forces are integers from the script; the X sign is flipped based on facing so the push
        /// goes opposite the facing.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            //tell the processor the next command to execute is the "next" command after this
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            //get the name of the entity to push
            string entityName = args[0].StringOrPropertyValue;

            //get the force components
            int xForce = args[1].IntegerOrPropertyValue;
            int yForce = args[2].IntegerOrPropertyValue;

            //find the entity
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                // Y is passed through unchanged; only the horizontal component depends on facing.
                Vector2 pushVec = new Vector2(xForce, yForce);
                //if we are facing right, we want to push left!
                if(entity.Facing == BaseEntity.Direction.Right)
                {
                   // Facing right turns X 5 into -5, pushing the entity left.
                   pushVec.X = pushVec.X * -1f;
                    entity.Script_Push(pushVec);
                    
                }else if(entity.Facing == BaseEntity.Direction.Left)
                {
                    //if we are facing left, push right.
                    entity.Script_Push(pushVec);
                }

                

                // An entity facing up or down is not pushed, but the command still reports
                // success.
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE",
                                String.Format("{0} was not found in the level", entityName));
                return ScriptCommandDispatcher.Result.Incomplete;
            }
        }


        public bool IsValidSyntax(Variable[] args)
        {
            //first make sure there's 3 parameters
            if (args.Length != 3)
            {
                return false;
            }

            //first make sure a string is provided
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                                "Parameter: 'Entity Name' was not valid");
                return false;
            }

            //now make sure it is an integer (X component)
            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                               "Parameter: 'X Component' was not valid");
                return false;
            }

            //now make sure it is an integer (Y component)
            if (!args[2].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                               "Parameter: 'Y Component' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "PushBack"; }
        }


        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }


        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
    }
}
