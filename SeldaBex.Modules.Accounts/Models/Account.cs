/*
 * Holds a login and a balance and raises an event carrying the new value on every assignment, even
 * when the value is unchanged. The constructor sets both through the setters, but no handler can
 * be attached yet, so those first events reach nobody.
 */
using System;

namespace SeldaBex.Modules.Accounts.Models
{
    public class Account
    {
        private int _balance;
        private string _login;
        
        public Account(string login, int balance)
        {
            Login = login;
            Balance = balance;
        }

        public string Login{ 
            get => _login;
            set{
                _login = value;
                LoginChanged?.Invoke(this, _login);
            }
        }


        public int Balance{ 
            get => _balance;
            set{
                _balance = value;
                BalanceChanged?.Invoke(this, _balance);
            }
        }
        
        public event EventHandler<int> BalanceChanged;
        public event EventHandler<string> LoginChanged;
        
    }
}
